using System.Speech.Synthesis;

namespace LibraryManager.Utilities
{
	public class Speech
	{

		/// <summary>
		/// The Say method uses the system's default voice to read the string provided.
		/// </summary>
		/// <param name="something"></param>
		public static void Say(string something, int rate)
		{
			SpeechSynthesizer synth = new SpeechSynthesizer();
			synth.Rate = rate;// a number between -10 and 10 that represents how fast the voice will read
			synth.Volume = 100;
			synth.Speak(something);
			synth.Dispose();


		}
		public static void Read(string something, SpeechSynthesizer voice, int rate)
		{
			voice.Rate = rate;// a number between -10 and 10 that represents how fast the voice will read
			voice.Volume = 100;
			voice.SpeakAsync(something);
		}

		/// <summary>
		/// This method allows the programmer to choose the type of voice and age of voice as well as the other variables
		/// </summary>
		/// <param name="something"></param>
		/// <param name="rate"></param>
		/// <param name="gender"></param>
		/// <param name="age"></param>
		public static void Say(string something, int rate, VoiceGender gender, VoiceAge age)
		{
			SpeechSynthesizer synth = new SpeechSynthesizer();
			synth.SelectVoiceByHints(gender, age);
			synth.Rate = rate;// a number between -10 and 10 that represents how fast the voice will read
			synth.Volume = 100;
			synth.Speak(something);
			synth.Dispose();

		}




	}
}
