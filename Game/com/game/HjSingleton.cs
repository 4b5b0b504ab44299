namespace com.game
{
    /// <summary>
    /// Gives one T to all callers, made on first use.
    /// </summary>
    public class HjSingleton<T> where T : class, new()
    {
        private static T _instance;

        /// <summary>
        /// 实例
        /// </summary>
        public static T Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new T();
                }
                return _instance;
            }
        }
    }
}
