/*
 * Delegate types for parameterless actions, step notifications and log-append notifications.
 */
namespace City
{
    public delegate  void ActionVoid();
    public delegate void StepEventHandler(object sender, StepEventArgs e);
    public delegate void AppendLogEventHandler(object sender, AppendLogEventArgs e);
}
