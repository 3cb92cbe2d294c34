/*
 * Writes the state model as C# source for the Stateless library. Two enum declarations come first:
 * one for the states and one for the distinct triggers. A StateMachine declaration follows,
 * starting in the first listed state, then one Configure chain per state with its superstate and
 * outgoing transitions. All text goes through a single CodeBuilder, which is returned as a string.
 */
using System;
using System.Linq;
using BraroRen.TypograFix.Common;

namespace BraroRen.TypograFix.Stateless
{
    /// <summary>
    /// Writes C# that configures the Stateless library for the model: an enum of the states, an
    /// enum of the triggers, the machine, then one Configure call per state.
    /// </summary>
    public class CSharpStateModelPrinter : StateModelPrinter<string, object>
    {
        public override string Render(StateModel model, object param)
        {
            // Each name left unset in the model falls back to a default.
            var machine = model.StateMachineName ?? "machine";
            var stateName = model.StateName ?? "State";
            var transitionName = model.TransitionName ?? "Trigger";
            // Distinct lists a trigger once in the enum, even when several transitions share it.
            var triggers = model.Transitions.Select(t => t.Trigger).Distinct().ToList();

            var cb = new CodeBuilder();
            cb.Append("enum " + stateName + Environment.NewLine);
            cb.InScope(() => model.States.ForEach(s => cb.Append(s.Name + "," + Environment.NewLine)));
            cb.Append("enum " + transitionName + Environment.NewLine);
            cb.InScope(() => triggers.ForEach(t => cb.Append(t + "," + Environment.NewLine)));

            // Without states there is no initial state to name, so only the two enums are
            // returned.
            if (model.States.Count == 0)
                return cb.ToString();

            cb.Append("var {0} = new StateMachine<{1}, {2}>({1}.{3});".ƒ(machine, stateName, transitionName, model.States[0].Name) + Environment.NewLine);
            foreach (var state in model.States)
            {
                cb.Append("{0}.Configure({1}.{2})".ƒ(machine, stateName, state.Name));
                if (state.Superstate != null)
                    cb.Append(Environment.NewLine + "  .SubstateOf({0}.{1})".ƒ(stateName, state.Superstate.Name));
                // Transitions are matched by reference to the State object, which GetOrMakeState
                // keeps unique per name.
                foreach (var t in model.Transitions.Where(t => t.From == state))
                {
                    // An unguarded transition becomes Permit; a guarded one becomes PermitIf, with
                    // the guard text pasted unchanged as the lambda body.
                    if (t.Guard == null)
                        cb.Append(Environment.NewLine + "  .Permit({0}.{1}, {2}.{3})".ƒ(transitionName, t.Trigger, stateName, t.To.Name));
                    else
                        cb.Append(Environment.NewLine + "  .PermitIf({0}.{1}, {2}.{3}, () => {4})".ƒ(transitionName, t.Trigger, stateName, t.To.Name, t.Guard));
                }
                // The semicolon closes the Configure chain after its last call.
                cb.Append(";" + Environment.NewLine);
            }
            return cb.ToString();
        }
    }
}
