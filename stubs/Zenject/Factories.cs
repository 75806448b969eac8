// Stand-ins for Zenject's Factory<…> bases: Create makes a new object through the container that
// injected the factory, handing the parameters on as extra arguments.
namespace Zenject
{
    public abstract class Factory<TValue>
    {
        [Inject] DiContainer container = null;

        public virtual TValue Create()
        {
            return container.Instantiate<TValue>();
        }
    }

    public abstract class Factory<TParam1, TValue>
    {
        [Inject] DiContainer container = null;

        public virtual TValue Create(TParam1 param)
        {
            return container.Instantiate<TValue>(new object[] { param });
        }
    }
}
