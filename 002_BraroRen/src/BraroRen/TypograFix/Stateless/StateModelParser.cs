/*
 * Builds a StateModel from line-oriented text. A line is used only when splitting on ':' gives
 * exactly two parts. A "machine" header (matched case-insensitively) sets three names, a right
 * side containing "->" adds a transition, and a right side containing "," assigns substates. All
 * other lines are ignored. States are obtained through model.GetOrMakeState, and names are never
 * trimmed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace BraroRen.TypograFix.Stateless
{
    public class StateModelParser
    {
        public static StateModel Parse(string text)
        {
            var model = new StateModel();

            var stringReader = new StringReader(text);
            string currentLine;
            while ((currentLine = stringReader.ReadLine()) != null)
            {
                if (currentLine.Contains(":"))
                {
                    // "a:b:c" gives three parts and is skipped, so names and guards cannot contain
                    // ':'.
                    string[] parts = currentLine.Split(':');
                    if (parts.Length == 2)
                    {
                        if (parts[0].Equals("machine", StringComparison.InvariantCultureIgnoreCase))
                        {
                            ProcessMachineSpecification(ref model, parts[1]);
                        }
                        else if (parts[1].Contains("->"))
                        {
                            ProcessTransition(ref model, parts[0], parts[1]);
                        }
                        else if (parts[1].Contains(","))
                        {
                            ProcessSubstates(ref model, parts[0], parts[1]);
                        }
                    }
                }
            }

            return model;
        }

        static void ProcessSubstates(ref StateModel model, string superstate, string substates)
        {
            // Select is lazy, so the superstate on the next line is fetched before any substate;
            // "P: A, B" gives substates "A" and " B" with its leading space.
            IEnumerable<State> substatesStates = substates.Split(new[] {','}, StringSplitOptions.RemoveEmptyEntries).Select(model.GetOrMakeState);
            State superState = model.GetOrMakeState(superstate);
            foreach (State state in substatesStates)
            {
                state.Superstate = superState;
            }
        }

        static void ProcessTransition(ref StateModel model, string transition, string states)
        {
            string trueStatePart = states;
            string guardPart = null;

            // "t: a->b|g" gives trueStatePart "a->b" and guard "g"; with two '|' characters the
            // guard stays null and the whole text is split, so "a->b|g|h" targets "b|g|h".
            if (states.Contains("|"))
            {
                string[] stateParts = states.Split(new[] {'|'}, StringSplitOptions.RemoveEmptyEntries);

                if (stateParts.Length == 2)
                {
                    trueStatePart = stateParts[0];
                    guardPart = stateParts[1];
                }
            }

            string[] parts = trueStatePart.Split(new[] {"->"}, StringSplitOptions.RemoveEmptyEntries);
            // Parts beyond the second are ignored, so "a->b->c" adds only a to b; with no "->"
            // nothing is added.
            if (parts.Length >= 2)
            {
                State from = model.GetOrMakeState(parts[0]);
                State to = model.GetOrMakeState(parts[1]);

                model.AddTransition(transition, from, to, guardPart);
            }
        }

        static void ProcessMachineSpecification(ref StateModel model, string spec)
        {
            string[] parts = spec.Split(new [] {' '}, StringSplitOptions.RemoveEmptyEntries);
            // Needs exactly three space-separated words, such as "machine: Sm State Trigger"; any
            // other count leaves the names unchanged.
            if (parts.Length == 3)
            {
                model.StateMachineName = parts[0];
                model.StateName = parts[1];
                model.TransitionName = parts[2];
            }
        }
    }
}
