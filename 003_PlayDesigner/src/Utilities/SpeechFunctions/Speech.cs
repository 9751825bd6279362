/*
 * Speaks text aloud at full volume, either blocking on a new synthesizer or queuing on a
 * caller-supplied one, and silently ignores any speech error.
 */
using System.Speech.Synthesis;

namespace PlayDesigner.Utilities.SpeechFunctions
{
    public class Speech
    {

        /// <summary>
        /// Blocks until the text is spoken; a rate outside -10 to 10 throws, so nothing is said.
        /// </summary>
        public static void Say(string something, int rate)
        {
            try
            {
                SpeechSynthesizer synthesizer = new SpeechSynthesizer();
                synthesizer.Rate = rate;

                synthesizer.Volume = 100;
                synthesizer.Speak(something);
                synthesizer.Dispose();
            }
            catch { }
        }

        public static void Read(string something, SpeechSynthesizer voice,int rate)
        {
            try
            {
                voice.Rate = rate;

                voice.Volume = 100;
                // Returns at once with the text queued, so the caller keeps the synthesizer alive
                // and disposes it.
                voice.SpeakAsync(something);
            }
            catch { }

        }

        public static void Say(string something, int rate, VoiceGender gender, VoiceAge age)
        {
            try
            {
                SpeechSynthesizer synthesizer = new SpeechSynthesizer();
                // Picks an installed voice matching these hints.
                synthesizer.SelectVoiceByHints(gender, age);
                synthesizer.Rate = rate;

                synthesizer.Volume = 100;
                synthesizer.Speak(something);
                synthesizer.Dispose();
            }
            catch { }
        }
    }
}
