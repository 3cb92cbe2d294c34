using System.Collections.Generic;
using System.Linq;

namespace BraroRen.TypograFix.Stateless
{
    public class State
    {
        public string Name { get; set; }
        public State Superstate { get; set; }
    }

    public class Transition
    {
        public string Trigger { get; set; }
        public State From { get; set; }
        public State To { get; set; }
        public string Guard { get; set; }
    }

    /// <summary>
    /// States and transitions read by StateModelParser, with the names of the machine, its state
    /// type and its trigger type.
    /// </summary>
    public class StateModel
    {
        public StateModel()
        {
            States = new List<State>();
            Transitions = new List<Transition>();
        }

        public string StateMachineName { get; set; }
        public string StateName { get; set; }
        public string TransitionName { get; set; }
        public List<State> States { get; private set; }
        public List<Transition> Transitions { get; private set; }

        /// <summary>
        /// The same name always gives the same State.
        /// </summary>
        public State GetOrMakeState(string name)
        {
            var state = States.FirstOrDefault(s => s.Name == name);
            if (state == null)
            {
                state = new State { Name = name };
                States.Add(state);
            }
            return state;
        }

        public void AddTransition(string trigger, State from, State to, string guard)
        {
            Transitions.Add(new Transition { Trigger = trigger, From = from, To = to, Guard = guard });
        }
    }
}
