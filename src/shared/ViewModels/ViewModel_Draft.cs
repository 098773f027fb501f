using ruff.shared.Models;

namespace ruff.shared.ViewModels
{
    /// <summary>The draft on screen.</summary>
    public abstract class ViewModel_Draft
    {
        /// <summary>The sniffed draft while sniffing, else the working draft</summary>
        public Draft Current()
        {
            return ViewModel.Instance().IsSniffing() ? ViewModel.Instance().Sniffing() : ViewModel.Instance().Draft();
        }

        /// <summary>Puts the current draft into the textarea, with room to start typing</summary>
        public abstract void Load();

        /// <summary>Saves the textarea into the current draft</summary>
        public void Update()
        {
            ViewModel.Instance().Db().update();
        }
    }
}
