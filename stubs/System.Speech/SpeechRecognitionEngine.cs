// STAND-IN for System.Speech.Recognition (speech recognition from a microphone), which Mono
// does not have and the NuGet package System.Speech only provides on Windows. It holds only
// the members MainForm uses. There is no recogniser and no audio device here, so
// SetInputToDefaultAudioDevice fails as the real engine does when no microphone is present,
// and no phrase is ever recognised.
namespace System.Speech.Recognition
{
    public enum RecognizeMode { Multiple }

    public class DictationGrammar { }

    public class RecognitionResult
    {
        public string Text { get; private set; }
    }

    public class SpeechRecognizedEventArgs : EventArgs
    {
        public RecognitionResult Result { get; private set; }
    }

    public class SpeechRecognitionEngine : IDisposable
    {
#pragma warning disable 67 // raised by a recogniser, which this stand-in does not have
        public event EventHandler<SpeechRecognizedEventArgs> SpeechRecognized;
#pragma warning restore 67

        public void SetInputToDefaultAudioDevice()
        {
            throw new InvalidOperationException("No audio input device is available.");
        }

        public void LoadGrammar(DictationGrammar grammar) { }

        public void RecognizeAsync(RecognizeMode mode)
        {
            throw new InvalidOperationException("The audio input is not set.");
        }

        public void RecognizeAsyncCancel() { }

        public void Dispose() { }
    }
}
