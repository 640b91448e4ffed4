// Stand-in for I2 Localization's Localize component: shows the translation of its term (the term itself, since
// no term data ships) in the NGUI label of its object.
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

        /// <summary>Shows the term's translation at once, enabled or not (as I2's forced localize does).</summary>
        public void SetTerm(string primary)
        {
            term = primary;
            OnLocalize();
        }

        void OnEnable()
        {
            OnLocalize();
        }

        void OnLocalize()
        {
            if (string.IsNullOrEmpty(term))
                return;
            var label = GetComponent<UILabel>();
            if (label != null)
                label.text = LocalizationManager.GetTranslation(term);
        }
    }
}
