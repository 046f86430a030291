namespace HutongGames.PlayMaker.Actions
{
	/// <summary>
	/// Waits for a number of frames. Handy for letting things settle when starting a scene.
	/// </summary>
	public class RM_WaitFrames : FsmStateAction
	{		
		[RequiredField]
		public FsmInt frames;
	
		public FsmEvent finishEvent;
		
		private int counter;
		
		public override void Reset()
		{
			frames = 1;
			finishEvent = null;
		}
		
		public override void OnEnter()
		{
			// Counting starts at 1 so frames = 1 finishes on the first update.
			counter = 1;
			// Zero or negative frames finish at once on enter.
			if(frames.Value <= 0)
			{
				Fsm.Event(finishEvent);
                Finish();
			}
		}
		
		public override void OnUpdate()
		{
			counter++;
			
			if (counter > frames.Value)
			{
                Finish();
				if (finishEvent != null)
				{
					Fsm.Event(finishEvent);
				}
			}

		}
	}
}
