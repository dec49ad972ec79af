using UnityEngine;

public class Parallax : MonoBehaviour
{
    // Array of all the back/midgrounds we want to parallax
    public Transform[] backgrounds;
    public float parallaxScale;
    public float parallaxReductionFactor;
    public float smoothing;
    public Transform cam; // The game camera we want to move with

    Camera mainCam;        // The game camera, but we will need the perspective which is why we use this
    Vector3 previousCamPos;

    Transform[] clones;
    Vector3[] offsets;
    Bounds camBounds;
    bool movingRight = true;

    // Use this for initialization
    void Start()
    {
        // Get our camera transform and our previous position
        if (cam == null)
            cam = Camera.main.transform;
        // Get the camera component
        mainCam = cam.GetComponent<Camera>();
        // Save the previous position of the camera
        previousCamPos = cam.position;

        // Clone our backgrounds
        CloneBackgrounds();

        // Get the bounds of our camera
        camBounds = UpdateCameraBounds();
    }

    void CloneBackgrounds()
    {
        if (clones != null && clones.Length == backgrounds.Length)
            return;

        clones = new Transform[backgrounds.Length];
        offsets = new Vector3[backgrounds.Length];

        for (int i = 0; i < backgrounds.Length; i++)
        {
            // Make a clone
            GameObject tempGO = Instantiate(backgrounds[i].gameObject);
            clones[i] = tempGO.transform;

            // Get the top/right offset from the original background
            offsets[i] = ComputeOffset(clones[i]);

            // Align the clone
            clones[i].position = backgrounds[i].position + offsets[i];
        }
    }

    Vector3 ComputeOffset(Transform tr)
    {
        // Get the sprite renderer if we have one
        SpriteRenderer spriteRenderer = tr.GetComponent<SpriteRenderer>();
        float offsetXSize = 0;
        if (spriteRenderer != null)
        {
            // Get the offsets
            Sprite s = spriteRenderer.sprite;
            // Sprite bounds ignore the transform's scale; without a SpriteRenderer the offset is
            // zero and the clone overlaps the original.
            offsetXSize = s.bounds.size.x;
        }

        return new Vector3(offsetXSize, 0f, 0f);
    }

    void Update()
    {
        // Get the difference in position from the camera in the last frame
        float parallax = (cam.position.x - previousCamPos.x) * parallaxScale;
        // Drift under 0.01 backward still counts as moving right. Wrapping runs before moving so
        // clones realign within the frame.
        movingRight = parallax >= -0.01f;

        // Check for offscreen sprites
        UpdateOffscreenBackgrounds();

        // Move the backgrounds away from the camera based on their position
        UpdateBackgroundPositions(parallax);

        // Update our previous camera position
        previousCamPos = cam.position;
    }

    void UpdateOffscreenBackgrounds()
    {
        // Update our camera bounds
        camBounds = UpdateCameraBounds();

        // Check every background on whether or not it's bounds are offscreen
        for (int i = 0; i < backgrounds.Length; i++)
        {
            // Check if they are on the screen
            Bounds bounds = Bounds2D(backgrounds[i]);
            Bounds cloneB = Bounds2D(clones[i]);
            // Moving right: once the original leaves view while the clone shows, it jumps onto the
            // clone, and repositioning puts the clone a width ahead, so the pair leapfrogs.
            if (movingRight)
            {
                if (!OnScreen(bounds, camBounds) && OnScreen(cloneB, camBounds))
                {
                    // Move the original to the right of the clone
                    backgrounds[i].position = clones[i].position;
                }

            } else
            {
                // Moving left: once the clone leaves view, the original steps one width left.
                if (!OnScreen(cloneB, camBounds) && OnScreen(bounds, camBounds))
                {
                    // Move the original one offset to the left
                    backgrounds[i].position = backgrounds[i].position - offsets[i];
                }
            }
        }
    }

    /// <summary>
    /// The reduction compounds per element, so background i moves parallax times factor^(i+1):
    /// factor 0.5 gives 0.5, 0.25, 0.125, so later entries move less. Clones are set after
    /// originals to stay one width apart.
    /// </summary>
    void UpdateBackgroundPositions(float parallax)
    {
        // Move the backgrounds
        for (int i = 0; i < backgrounds.Length; i++)
        {
            // Compute the position based off the camera
            parallax *= parallaxReductionFactor;
            // Lerp, we don't want a snap effect
            backgrounds[i].position = Vector3.Lerp(backgrounds[i].position,
                new Vector3(backgrounds[i].position.x - parallax, backgrounds[i].position.y, backgrounds[i].position.z),
                smoothing * Time.deltaTime);

            // Move the clone in the same way, but at an offset
            clones[i].position = backgrounds[i].position + offsets[i];
        }
    }

    bool OnScreen(Bounds a, Bounds b)
    {
        bool result = false;

        // Visible on any overlap, or when either box holds a corner of the other.
        if (a.Intersects(b) || Encapsulates(a, b))
            result = true;

        return result;
    }

    Bounds UpdateCameraBounds()
    {
        // Screen dims
        float screenRatio = (float)Screen.width / Screen.height;

        // Camera measurements
        float height = mainCam.orthographicSize * 2f;
        // Width is height times aspect: orthographicSize 5 on 16:9 gives 10 by about 17.8. Depth
        // spans farClipPlane.
        Bounds bounds = new Bounds(
            cam.transform.position,
            new Vector3(height * screenRatio, height, mainCam.farClipPlane));
        return bounds;
    }

    bool Encapsulates(Bounds a, Bounds b)
    {
        // If the min values are contained in the other bounds -> true
        if (a.Contains(get2DV3(b.min)) ||
            a.Contains(get2DV3(b.max)) ||
            b.Contains(get2DV3(a.min)) ||
            b.Contains(get2DV3(a.max)))
            return true;

        return false;
    }

    Vector3 get2DV3(Vector3 v3)
    {
        return new Vector3(v3.x, v3.y, 0f);
    }

    Bounds Bounds2D(Transform tr)
    {
        // Get the 2d bounds
        Bounds raw = tr.GetComponent<SpriteRenderer>().sprite.bounds;

        Vector3 pos = tr.position;
        // Y is pinned to the camera centre so only horizontal overlap matters; z 0 matches the
        // flattened corners in Encapsulates.
        pos.y = camBounds.center.y;
        pos.z = 0f;
        Vector3 newSize = new Vector3(raw.size.x, raw.size.y, 1f);

        // Make the new bounds, 2D
        Bounds newBounds = new Bounds(pos, newSize);
        return newBounds;
    }
}
