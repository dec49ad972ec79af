/*
 * Shows one slide-in notification at a time on a canvas. `Message` starts a coroutine that first
 * slides any current notification down off-screen and destroys it. It then waits until the shared
 * `activeNotification` field is null, spawns and fills a new panel, slides it up, holds it for the
 * given time and slides it out again. The `activeNotification` field is the only link between
 * overlapping calls.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class NotificationManager : Singleton<NotificationManager>
{
    public GameObject notificationCanvas;
    public GameObject notificationPrefab;
    public GameObject activeNotification;
    /// <summary>
    /// Duration in seconds of both the slide-in and the slide-out.
    /// </summary>
    private float slideTime = 0.5f;

    /// <summary>
    /// Returns at once; the notification work runs as a coroutine on the singleton. Width and
    /// height are in UI units and set the panel's size.
    /// </summary>
    public static void Message(string title, string content, float time = 5f, int width = 150, int height = 75)
    {
        NotificationManager.Instance.StartCoroutine(CreateNotification(title, content, time, width, height));
    }

    private static IEnumerator ClearNotifications()
    {
        if (NotificationManager.Instance.activeNotification)
        {
            RectTransform activeNotificationTransform = NotificationManager.Instance.activeNotification.GetComponent<RectTransform>();
            Vector3 startPosition = activeNotificationTransform.position;
            // Target y is twice the panel height below zero, for example height 75 gives -150.
            // This matches where `CreateNotification` starts a panel.
            Vector3 endPosition = new Vector3(activeNotificationTransform.position.x, activeNotificationTransform.sizeDelta.y * -2f, activeNotificationTransform.position.z);

            float lerpTime = 0f;
            while (lerpTime < NotificationManager.Instance.slideTime)
            {
                lerpTime += Time.deltaTime;
                // `Vector3.Lerp` clamps its factor to 1, so a last frame that overshoots
                // `slideTime` still lands on `endPosition`.
                activeNotificationTransform.position = Vector3.Lerp(startPosition, endPosition, lerpTime / NotificationManager.Instance.slideTime);
                yield return null;
            }
            Destroy(NotificationManager.Instance.activeNotification);
        }
        // Clearing the field is what releases a `CreateNotification` that is waiting in its loop.
        NotificationManager.Instance.activeNotification = null;
        yield return null;
    }

    private static IEnumerator CreateNotification(string title, string content, float time, int width, int height)
    {
        NotificationManager.Instance.StartCoroutine(NotificationManager.ClearNotifications());
        // Waits until the slide-out above has finished and cleared the field.
        while (NotificationManager.Instance.activeNotification)
        {
            yield return null;
        }
        GameObject notification = Instantiate(NotificationManager.Instance.notificationPrefab);
        // Active from the start, so a message sent while this one slides in waits for it to go.
        NotificationManager.Instance.activeNotification = notification;
        notification.transform.SetParent(NotificationManager.Instance.notificationCanvas.transform, false);
        notification.GetComponent<Notification>().titleField.text = title;
        notification.GetComponent<Notification>().contentField.text = content;
        RectTransform notificationTransform = notification.GetComponent<RectTransform>();
        // Starts the panel `height` times two below zero, for example height 75 starts at y -150.
        // The slide then moves it up to y 0.
        notificationTransform.position = new Vector3(notificationTransform.position.x, (height * -2), notificationTransform.position.z);
        notificationTransform.sizeDelta = new Vector2(width, height);

        Vector3 startPosition = notificationTransform.position;
        Vector3 endPosition = new Vector3(notificationTransform.position.x, 0f, notificationTransform.position.z);

        float lerpTime = 0f;
        while (lerpTime < NotificationManager.Instance.slideTime)
        {
            lerpTime += Time.deltaTime;
            notificationTransform.position = Vector3.Lerp(startPosition, endPosition, lerpTime / NotificationManager.Instance.slideTime);
            yield return null;
        }
        // Snaps exactly onto the end point after the timed slide.
        notificationTransform.position = endPosition;
        yield return new WaitForSeconds(time);
        // A newer message that has already replaced this one keeps its own time.
        if (NotificationManager.Instance.activeNotification == notification)
            NotificationManager.Instance.StartCoroutine(ClearNotifications());
        yield return null;
    }
}
