using System.Collections;

namespace DeadlyRun.Queue
{
    /// <summary>
    /// A unit of work for the ExecutionQueue: started once, then its Update routine is stepped
    /// once per frame until it ends or IsOver is set.
    /// </summary>
    public interface IExecutionCommand : IInjectable
    {
        bool IsOver { get; }
        bool IsBackground { get; }
        void Start();
        IEnumerator Update();
        void OnOver();
        void Finally();
    }

    /// <summary>
    /// Marks a command that may receive injections.
    /// </summary>
    public interface IInjectable
    {
    }

    public interface IInjectable<T> : IInjectable
    {
        void Inject(T injection);
    }

    public interface IInjector
    {
        bool IsAlive { get; }
        void MakeInjection(IInjectable target);
    }

    /// <summary>
    /// A running command and the routine its Update returned.
    /// </summary>
    public class Executable
    {
        public IExecutionCommand Command { get; private set; }
        public IEnumerator Routine { get; set; }

        public Executable(IExecutionCommand command)
        {
            Command = command;
        }
    }
}
