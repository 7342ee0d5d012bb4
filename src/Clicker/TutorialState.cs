namespace Clicker
{
    public static class TutorialState
    {
        /// <summary>
        /// A const is copied into callers at compile time, so changing it needs them rebuilt.
        /// </summary>
        public const int NotInTutorial = 0;
    }
}
