/*
 * Base class for rendering a StateModel to type T, given a U argument.
 */
namespace BraroRen.TypograFix.Stateless
{
    public abstract class StateModelPrinter<T, U>
    {
        public abstract T Render(StateModel model, U param);
    }
}
