// Stand-in for I2 Localization's Localize component: keeps the term its object shows.
using UnityEngine;

namespace I2.Loc
{
    public class Localize : MonoBehaviour
    {
        string term;

        public string Term
        {
            get { return term; }
            set { SetTerm(value); }
        }

        public void SetTerm(string primary)
        {
            term = primary;
        }
    }
}
