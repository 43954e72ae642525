/*
 * Plays short end-of-wash behaviours on a worker ped.
 */
using GTA;
using HandCarWash.Enums;

namespace HandCarWash
{
	public class ScenarioManager
	{
		public void PlayCustomScenario(Scenarios scenario, Ped slave, params object[] args)
		{
			if (slave == null)
			{
				return;
			}
			switch (scenario)
			{
				case Scenarios.USE_MOBILE:
					// args[0] must be present, and any value that is not a Prop becomes null.
					UseMobile(slave, true, args[0] as Prop);
					break;
				case Scenarios.USE_MOBILE_MUTED:
					UseMobile(slave, false, args[0] as Prop);
					break;
			}
		}

		public void UseMobile(Ped slave, bool playAudio, Prop sponge)
		{
			if (slave == null)
			{
				return;
			}
			// The sponge is removed before the worker switches to the phone task.
			sponge.Delete();
			slave.Task.UseMobilePhone();
			if (playAudio)
			{
				slave.PlayAmbientSpeech("GENERIC_THANKS", SpeechModifier.Force);
			}
		}
	}
}
