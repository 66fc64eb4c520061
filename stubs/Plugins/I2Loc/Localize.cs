// Stand-in for I2.Loc.Localize: localises the Text on its object. There is one language and a
// term's translation is the term itself, so setting Term puts it in the Text.
using UnityEngine;
using UnityEngine.UI;

namespace I2.Loc
{
    public class Localize : MonoBehaviour
    {
        private string term;

        public string Term
        {
            get { return term; }
            set
            {
                term = value;
                Text target = GetComponent<Text>();
                if (target != null)
                {
                    target.text = ScriptLocalization.Get(value);
                }
            }
        }
    }
}
