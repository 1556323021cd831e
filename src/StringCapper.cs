using System.Collections.Generic;

namespace branelor
{
    /// <summary>
    /// Processing of capitalization upgrading/downgrading is interesting because there's no 
    /// knowing directly the string's current state. In addition, the desired behavior
    /// of cap procesing does not affect prior/posterior letters.  Thus Apple => appleApPle=>APPLE is pretty simple for cap downgrading
    /// with ctrl+down, but not so simple for ctrl+=.  
    /// </summary>
    public class StringCapper
    {
        private string original;

        private int? stateIndex = null;

        private List<CapStates> orderedStates = new List<CapStates>(4);

        public StringCapper(string original)
        {
            this.original = original;
            States current;
            // All-lowercase input starts at Sentence and all-uppercase input starts at AllSmall,
            // so the first GoNext moves on to a different casing.
            if (original == original.ToLower()) current = StringCapper.States.Sentence;
            else if (original == original.ToUpper()) current = StringCapper.States.AllSmall;
            else current = StringCapper.States.AllCaps;

            // The loop visits AllSmall, Sentence and AllCaps in that order. The Original entry is
            // placed just before the starting state, and any casing equal to the original is left
            // out, as is a casing equal to one already listed, so the cycle never shows the same
            // text twice in a row.
            for (var s = StringCapper.States.AllSmall; s <= States.AllCaps; s = (States)(s + 1))
            {
                if (s == current)
                {
                    orderedStates.Add(new CapStates(States.Original, original));
                    stateIndex = orderedStates.Count - 1;
                }
                if (stateToString(s) != original && !orderedStates.Exists(state => state.Str == stateToString(s)))
                {
                    orderedStates.Add(new CapStates(s, stateToString(s)));
                }
            }
        }

        public States State   => stateIndex.HasValue ? orderedStates[stateIndex.Value].State : 0;
        /// <summary>
        /// This throws if the constructor never set stateIndex, which happens when no state
        /// matched. ToString returns "" in that case instead.
        /// </summary>
        public string Current => orderedStates[stateIndex.Value].Str;
        public string GoNext()
        {
            goNextState();
            return ToString();
        }

        private void goNextState()
        {
            stateIndex = getNextStateIndex();
        }

        private int getNextStateIndex()
        {
            System.Diagnostics.Debug.Assert(stateIndex != null);
            var result = stateIndex.Value + 1;
            // The index wraps to 0 after the last entry, so the capitalisations repeat in a cycle.
            if (result >= orderedStates.Count) result = 0;
            return result;
        }

        public enum States
        {
            Original, // initial state
            AllSmall, 
            Sentence,
            AllCaps,
        };


        private struct CapStates
        {
            public States State;
            public string Str;
            public CapStates(States state, string str)
            {
                State = state;
                Str = str;
            }
        }

        private string stateToString(States s)
        {
            switch (s)
            {
                case States.Original:      return original;
                case States.Sentence:      return StringUtils.SentenceCapitalize(original);
                case States.AllCaps:       return original.ToUpper();          
                case States.AllSmall:      return original.ToLower();                                          
                default:
                    System.Diagnostics.Debug.Assert(false); 
                    return "";
            }
        }

        public override string ToString()
        {
            return stateIndex.HasValue ? orderedStates[stateIndex.Value].Str : "";
        }
    }
}
