using System;

namespace SelreTix.Helpers.EasyQueue
{
    /// <summary>
    /// Event handler for finish event.
    /// </summary>
    /// <param name="sender">Reporter of the event.</param>
    /// <param name="e">Event data.</param>
    public delegate void EasyQueueOnFinish(object sender, EventArgs e);

    /// <summary>
    /// Event handler for status changed events.
    /// </summary>
    /// <param name="sender">Reporter of the event.</param>
    /// <param name="e">Event data.</param>
    public delegate void EasyQueueOnStatusChanged(object sender, EasyQueueEventArgs e);

    /// <summary>
    /// Event handler for canceled events.
    /// </summary>
    /// <param name="sender">Reporter of the event.</param>
    /// <param name="e">Event data.</param>
    public delegate void EasyQueueOnTaskCancelled(object sender, EasyQueueTaskEventArgs e);

    /// <summary>
    /// Event handler for task error events.
    /// </summary>
    /// <param name="sender">Reporter of the event.</param>
    /// <param name="e">Event data.</param>
    public delegate void EasyQueueOnTaskError(object sender, EasyQueueTaskEventArgs e);

    /// <summary>
    /// Event handler for task finished events.
    /// </summary>
    /// <param name="sender">Reporter of the event.</param>
    /// <param name="e">Event data.</param>
    public delegate void EasyQueueOnTaskFinished(object sender, EasyQueueTaskEventArgs e);
}
