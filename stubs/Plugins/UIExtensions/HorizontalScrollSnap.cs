// Stand-in for UnityEngine.UI.Extensions.HorizontalScrollSnap (with the project's Loop and public
// _lerp): a paged horizontal scroll view. Nothing moves on screen; the page is state. It starts on
// StartingScreen, and GoToScreen switches page at once, with _lerp set until the next frame (the
// glide to the page).
namespace UnityEngine.UI.Extensions
{
    public class HorizontalScrollSnap : MonoBehaviour
    {
        public int StartingScreen;

        public bool Loop;

        public bool _lerp;

        public int CurrentPage { get; private set; }

        public void GoToScreen(int screenIndex)
        {
            CurrentPage = screenIndex;
            _lerp = true;
        }

        private void Start()
        {
            CurrentPage = StartingScreen;
        }

        private void Update()
        {
            _lerp = false;
        }
    }
}
