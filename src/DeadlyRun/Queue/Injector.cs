/*
 * Wraps one value of type T as an injector that hands it to any target also implementing
 * IInjectable<T> and ignores other targets; Injector.Create infers T from the value.
 */
namespace DeadlyRun.Queue
{
    public class Injector<T> : IInjector where T : class
    {
        private readonly T injection;

        public bool IsAlive
        {
            // False only when the wrapped value was null; MassInjector.ClearAllDead drops such
            // injectors.
            get { return injection != null; }
        }

        public Injector(T injection)
        {
            this.injection = injection;
        }

        private void MakeInjection(IInjectable<T> target)
        {
            target.Inject(injection);
        }

        public void MakeInjection(IInjectable target)
        {
            IInjectable<T> casted = target as IInjectable<T>;
            if (casted == null)
            {
                return;
            }
            MakeInjection(casted);
        }
    }

    public static class Injector
    {
        public static IInjector Create<T>(T injection) where T : class
        {
            return new Injector<T>(injection);
        }

    }
}
