/*
 * Throttles requests for changes so at most one is raised within three seconds, and reports
 * whether pending unknown event IDs need a new name-processing run, given the state of the
 * existing task. Both members read and write fields shared across the partial class.
 */
using System;
using System.Threading.Tasks;
using Newtonsoft.Json;

// ReSharper disable once CheckNamespace
namespace Core.BL
{
    public partial class SportTypePayloadCompletedEventArgs : BasePayloadCompletedEventArgs<SportType> 
    {
        private void OnGetChangesNeeded()
        {
            if (this.GetChangesNeededEvent == null)
                return;

            try
            {
                // Math.Abs also lets a request through after the clock moves back over three
                // seconds; a request 2 s after the last is skipped, one 4 s after fires.
                if(LastSnapshotRequested == null || Math.Abs((DateTime.Now - LastSnapshotRequested.Value).TotalSeconds) > 3)
                {
                    // Stamped before raising, so a throwing handler still starts the throttle
                    // window.
                    LastSnapshotRequested = DateTime.Now;
                    this.GetChangesNeededEvent(this.HttpModifyDate);
                }                 
            }
            catch (Exception ex)
            {
                // Only the message is logged; the exception never reaches the caller.
                Logging.Error(ex.Message);
            }
        }

        bool NeedsUnknownEventNamesProcessing
        {
            get
            {

                if (this.UnknownEventsIds.Count > 0)
                {
                    if (UnknownEventNamesProccessTask == null)
                        return true;

                    if (UnknownEventNamesProccessTask.IsCompleted)
                        return true;

                    // Default returns true for Created and WaitingForChildrenToComplete.
                    switch (UnknownEventNamesProccessTask.Status)
                    {
                        case TaskStatus.Running:
                            return false;
                        case TaskStatus.WaitingToRun:
                            return false;
                        case TaskStatus.WaitingForActivation:
                            return false;
                        default:
                            return true;
                    }
                }

                return false;
            }
        }
    }
}
