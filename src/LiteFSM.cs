namespace MT
{
    /// <summary>
    /// A tiny state machine that keeps the name of the current state. A state set in NextState
    /// becomes current on the next Update.
    /// </summary>
    public class LiteFSM
    {
        string mCurrentState = "";

        public string NextState { get; set; }

        public void Update(float dt)
        {
            if (!string.IsNullOrEmpty(NextState))
            {
                mCurrentState = NextState;
                NextState = null;
            }
        }
    }
}
