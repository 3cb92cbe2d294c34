using System;

namespace BraroRen.TypograFix.Stateless
{
    public class CSharpStateModelPrinter : StateModelPrinter<string, object>
    {
        public override string Render(StateModel model, object param)
        {
            throw new NotImplementedException();
        }
    }
}
