/*
 * Default command that does nothing on Start, yields once in Update and runs in the foreground.
 */
using System.Collections;

namespace DeadlyRun.Queue.Commands {
    public abstract class SimpleCommand : IExecutionCommand {
        public virtual bool IsOver { get; protected set; }

        public virtual bool IsBackground
        {
            get { return false; }
        }

        public virtual void Start()
        {
        }

        /// <summary>
        /// The queue creates this enumerator on one update, advances it to the yield on the next,
        /// and ends the command on the third.
        /// </summary>
        public virtual IEnumerator Update()
        {
            yield return null;
        }

        public void OnOver()
        {
            IsOver = true;
        }

        public void Finally()
        {
        }
    }
}
