namespace ALNERA.Android.Activities
{
    /// <summary>
    /// Implementations turn the passed text into speech; speak returns nothing.
    /// </summary>
    public interface iTTS
    {
        //speak the given word
        void speak(string wordsToSay);
    }
}
