namespace Mivalix
{
    public static class Constants
    {
        /// <summary>
        /// The game this build is, read from the bundle identifier by MenuManager.
        /// </summary>
        public static Game game;
    }
}
