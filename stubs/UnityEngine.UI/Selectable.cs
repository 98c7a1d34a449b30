// Stand-in for UnityEngine.UI.Selectable (Unity UI): the interactable flag and the one selected control.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        private static Selectable s_Selected;

        [SerializeField] private bool m_Interactable = true;

        public bool interactable
        {
            get { return m_Interactable; }
            set { m_Interactable = value; }
        }

        public virtual bool IsInteractable()
        {
            return m_Interactable;
        }

        // Makes this the selected control; the one selected before is deselected.
        public virtual void Select()
        {
            if (s_Selected == this)
            {
                return;
            }
            Selectable previous = s_Selected;
            s_Selected = this;
            if (previous != null)
            {
                previous.OnDeselect();
            }
        }

        protected virtual void OnDeselect()
        {
        }

        protected override void OnDisable()
        {
            if (s_Selected == this)
            {
                s_Selected = null;
                OnDeselect();
            }
            base.OnDisable();
        }
    }
}
