/*
 * Runs queued commands one at a time in the foreground while any number of background commands
 * advance beside it, all driven by one global coroutine begun in StartProcessing. Each tick first
 * advances every background command, then either advances the current foreground command or, when
 * none is current, takes the next waiting one: smallest Priority with entries, first-in first-out
 * within it. Starting means injecting every registered value and calling Start; a command ends
 * when its Update enumerator runs out or IsOver becomes true, and then OnOver and Finally run.
 * Exceptions are logged and end only the command that threw.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DeadlyRun.Queue;
using DeadlyRun.Utils;
using UnityEngine;
using Utils;

namespace DeadlyRun.Queue
{

    public class ExecutionQueue
    {
        /// <summary>
        /// One FIFO queue per priority, created the first time a command is added under it.
        /// </summary>
        private readonly Dictionary<Priority, Queue<IExecutionCommand>> commands =
            new Dictionary<Priority, Queue<IExecutionCommand>>();

        private readonly List<Executable> background = new List<Executable>();
        /// <summary>
        /// The foreground command; null while nothing runs, which lets ProcessCoroutine fetch the
        /// next one.
        /// </summary>
        private Executable currentExecutable;
        private MassInjector massInjector;
        private IEnumerator processCoroutine;

        public ExecutionQueue(MassInjector massInjector)
        {
            this.massInjector = massInjector;
            // Registers the queue itself as an injection, so commands implementing
            // IInjectable<ExecutionQueue> receive it when started.
            massInjector.AddInjector(Injector.Create(this));
        }

        public void AddToEndOfQueue(IExecutionCommand command, Priority priority = Priority.Normal)
        {
            Queue<IExecutionCommand> targetQueue;

            // TryGetValue leaves targetQueue null when the priority has no queue yet.
            commands.TryGetValue(priority, out targetQueue);
            if (targetQueue == null)
            {
                targetQueue = new Queue<IExecutionCommand>();
                commands.Add(priority, targetQueue);
            }

            targetQueue.Enqueue(command);
        }


        private IExecutionCommand Next()
        {
            // Keys are sorted on each call, so priorities added later take part; the enum sorts by
            // its underlying value.
            List<Priority> priorities = commands.Keys.ToList();
            priorities.Sort();

            // With commands waiting under two priorities, every entry of the smaller one is
            // returned before any of the larger.
            foreach (Priority p in priorities)
            {
                Queue<IExecutionCommand> targetQueue = commands[p];
                if (targetQueue.Count > 0)
                {
                    return targetQueue.Dequeue();
                }
            }

            // queues are empty
            return null;
        }

        protected virtual IEnumerator ProcessCoroutine()
        {
            while (true)
            {
                // Yielding first makes each loop pass one tick of the global coroutine.
                yield return null;

                // Background work advances every tick, even while a foreground command runs or the
                // queues are empty.
                ProcessBackgroundTasks();
                if (currentExecutable == null)
                {
                    IExecutionCommand command = Next();
                    if (command == null)
                    {
                        continue;
                    }

                    if (command.IsBackground)
                    {
                        // A background command never takes the foreground slot, so another command
                        // can be fetched on the next tick.
                        StartBackgroundTask(command);
                    }
                    else if (StartCommand(command))
                    {
                        // Reached only when injection and Start succeeded; the command is first
                        // advanced on the next tick, while a failed one is dropped.
                        currentExecutable = new Executable(command);
                    }
                }
                else
                {
                    bool isCurrentExecutableOver = UpdateCommand(currentExecutable);
                    if (isCurrentExecutableOver)
                    {
                        currentExecutable = null;
                    }
                    else if (currentExecutable.Command.IsBackground)
                    {
                        // A running command whose IsBackground has become true moves to the
                        // background list and frees the foreground slot.
                        background.Add(currentExecutable);
                        currentExecutable = null;
                    }
                }
            }
        }

        private void StartBackgroundTask(IExecutionCommand command)
        {
            if (StartCommand(command))
            {
                background.Add(new Executable(command));
            }
        }

        /** 
         * Return false if command failed
         */

        private bool StartCommand(IExecutionCommand command)
        {
            // Injection runs before Start so Start can use injected values; a failure in either
            // step calls Finally but not OnOver.
            try
            {
                // injections
                massInjector.InjectAllInto(command);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                FinalizeCommand(command);
                return false;
            }

            try
            {
                // prepare
                command.Start();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                FinalizeCommand(command);
                return false;
            }

            return true;
        }


        /**
         * Update command, return true if command is over, false otherwise
         * */

        private bool UpdateCommand(Executable executable)
        {
            IExecutionCommand command = executable.Command;
            bool hasToGoFurther = true;
            bool isOver;
            try
            {
                IEnumerator routine = executable.Routine;
                // The first update only creates the enumerator, which runs none of Update's body;
                // that body begins on the next call's MoveNext.
                if (routine == null)
                {
                    executable.Routine = command.Update();
                }
                else
                {
                    hasToGoFurther = routine.MoveNext();
                }

                // IsOver is read on every call, so a command can end itself by setting it while
                // its enumerator still has steps.
                isOver = command.IsOver;
            }
            catch (Exception e)
            {
                // A throwing Update or IsOver gets Finally but not OnOver and is reported as over.
                Debug.LogException(e);
                FinalizeCommand(command);
                return true;
            }

            if (hasToGoFurther && !isOver)
            {
                return false;
            }
            // Finally still runs if OnOver throws.
            try
            {
                command.OnOver();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            finally
            {
                FinalizeCommand(command);
            }
            return true;
        }

        private void ProcessBackgroundTasks()
        {
            // Walks backward so removing a finished entry does not shift an unvisited one.
            for (int i = background.Count - 1; i >= 0; i--)
            {
                Executable task = background[i];

                if (UpdateCommand(task))
                {
                    background.Remove(task);
                }
            }
        }

        protected virtual void FinalizeCommand(IExecutionCommand currentCommand)
        {
            // Exceptions from Finally are logged and swallowed so the processing loop keeps
            // running.
            try
            {
                currentCommand.Finally();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }


        /// <summary>
        /// Values added here reach only commands started afterward.
        /// </summary>
        public void AddInjector(IInjector injector)
        {
            massInjector.AddInjector(injector);
        }


        /// <summary>
        /// Until this runs, added commands only wait in their queues.
        /// </summary>
        public void StartProcessing()
        {
            processCoroutine = ProcessCoroutine();
            Coroutiner.StartGlobalCoroutine(processCoroutine);
        }

    }
}
