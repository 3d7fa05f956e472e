/*
 * Navigation and chrome operations the main activity offers its fragments: pushing to or resetting
 * the fragment stack, jumping to a named fragment, and setting the toolbar title and the toolbar
 * and status bar colors.
 */
using Android.Graphics;

namespace ValtaNex.Droid
{
    public interface MainCallback
    {
        void AddFragmentToStack(BaseNavigationFragment fragment);

        void ClearStackWithFragment(BaseNavigationFragment fragment);

        void SetToolbarTitle(string title);

        void SetToolbarColor(Color color);

        /// <summary>
        /// The parameterless overloads restore the default colors.
        /// </summary>
        void SetToolbarColor();

        void SetStatusBarColor();

        void SetStatusBarColor(Color color);

        void GoToFragment(MainActivity.MainFragments identifier);
    }
}
