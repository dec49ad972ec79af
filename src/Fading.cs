 /*
  * Draws a full-screen texture in each OnGUI pass, moving its alpha toward 1 or 0 according to the
  * sign of fadeDir. It starts opaque and fading out. BeginFade sets the direction and returns
  * fadeSpeed.
  */
 using UnityEngine;
 using UnityEngine.SceneManagement;

 public class Fading : MonoBehaviour
 {
	 public Texture2D fadeOutTexture;
	 public float fadeSpeed = 1f;
     int drawDepth = -1000;
	 
	 float alpha = 1f;
	 float fadeDir = -1f;

	 void OnGUI()
	 {
		 if ((fadeDir > 0 && alpha >= 1f) || (fadeDir < 0 && alpha <= 0f))
		 {
			
		 }
		 else
		 {
			alpha += fadeDir * fadeSpeed * Time.deltaTime;
		 }
		 alpha = Mathf.Clamp01(alpha);

		 GUI.color = new Color(GUI.color.r, GUI.color.g, GUI.color.b, alpha);
		 GUI.depth = drawDepth;
		 GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), fadeOutTexture);
	 }

	 public float BeginFade(float direction)
	 {
		 fadeDir = direction;
		 return fadeSpeed;
	 }
 }
