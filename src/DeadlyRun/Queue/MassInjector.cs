/*
 * Keeps injectors in registration order and runs all of them on a target, so it receives each
 * value whose type it declares as injectable.
 */
using System.Collections.Generic;

namespace DeadlyRun.Queue
{

    public class MassInjector
    {
        private List<IInjector> injectors = new List<IInjector>();


        public void AddInjector(IInjector injector)
        {
            injectors.Add(injector);
        }


        public void InjectAllInto(IInjectable injectable)
        {
            foreach (IInjector injector in injectors)
            {
                // Two injectors of one type both call Inject, the later-added one last.
                injector.MakeInjection(injectable);
            }
        }

        public void ClearAllDead()
        {
            for (int i = 0; i < injectors.Count; i++)
            {
                if (!injectors[i].IsAlive)
                {
                    injectors.RemoveAt(i);
                    // Stepping back rechecks the entry that moved into slot i.
                    i--;
                }
            }
        }

    }
}
