/*
 * Tracks one operation through NotStarted, InProgress, then Canceled or Completed, and back to
 * NotStarted. Each transition checks the current state against the states it allows and throws an
 * InteropOperationStateException on a mismatch, so Start must come before Cancel or Complete, only
 * one of those two can follow a Start, and Reset is needed before the next Start. Transitions lock
 * the instance; the read-only properties do not.
 */
using System;
using System.Linq;
using System.Text;
using Telnedex.Insight.GlobalResources;

namespace Telnedex.Insight.Interop
{
    internal class OperationStateManager
    {
        internal InsightOperationState State { get; private set; }

        internal bool InCanceledState
        {
            get { return State == InsightOperationState.Canceled; }
        }

        /// <summary>
        /// Stays true after Cancel or Complete until Reset returns the state to NotStarted.
        /// </summary>
        internal bool IsBusy
        {
            get { return State != InsightOperationState.NotStarted; }
        }       


        internal OperationStateManager()
        {
            State = InsightOperationState.NotStarted;                   // initial state
        }  


        internal void Start( )
        {
            // The lock makes the check and the update one step, so two threads calling Start
            // together cannot both pass.
            lock(this)
            {
                InsightOperationState [] expectedStateSet = {InsightOperationState.NotStarted};
                MustBeInState( expectedStateSet, "Start" );
                State = InsightOperationState.InProgress;
            }
        }


        internal void Cancel( )
        {
            lock(this)
            {
                InsightOperationState [] expectedStateSet = {InsightOperationState.InProgress};
                MustBeInState( expectedStateSet, "Cancel" );
                State = InsightOperationState.Canceled;
            }
        }


        internal void Complete( )
        {
            lock(this)
            {
                InsightOperationState [] expectedStateSet = {InsightOperationState.InProgress};
                MustBeInState( expectedStateSet, "Complete" );
                State = InsightOperationState.Completed;
            }
        }


        internal void Reset( )
        {
            lock(this)
            {
                InsightOperationState [] expectedStateSet = {InsightOperationState.Canceled, InsightOperationState.Completed};
                MustBeInState( expectedStateSet, "Reset" );
                State = InsightOperationState.NotStarted;
            }
        }


        private void MustBeInState( InsightOperationState [] expectedStateSet, string operation )
        {
            if (!expectedStateSet.Contains(State))
            {
                // The set must hold at least one state because index 0 is read. For Reset from
                // InProgress this builds "Canceled,Completed" with current state "InProgress".
                StringBuilder sb = new StringBuilder(expectedStateSet[0].ToString());
                for (int ii = 1; ii< expectedStateSet.Count(); ++ii)
                    sb.AppendFormat(",{0}", expectedStateSet[ii]);

                string expectedStates = sb.ToString();
                throw InteropOperationStateException.Create( operation, expectedStates, State.ToString() );
            }
        }
    }
}
