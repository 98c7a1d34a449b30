using TeldeTor;

namespace FENNOVO
{
    /// <summary>
    /// The bottom bar's Social page: the chat screens show while it is shown.
    /// </summary>
    public class GUIPageSocial : GUIPageWindow
    {
        protected override void InShow()
        {
            base.InShow();
            TeldeTorExternalEvents.SetVisible(true);
        }

        protected override void InHide()
        {
            base.InHide();
            TeldeTorExternalEvents.SetVisible(false);
        }
    }
}
