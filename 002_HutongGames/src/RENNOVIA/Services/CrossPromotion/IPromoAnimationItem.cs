/*
 * The Async members return IEnumerator, the form Unity coroutines run.
 */
using System.Collections;

namespace RENNOVIA.Services.CrossPromotion
{
	public interface IPromoAnimationItem
	{
		bool isPlaying
		{
			get;
		}

		void SetFirstFrame();

		void Stop();

		void OnDestroy();

		IEnumerator SetFirstFrameAsync();

		IEnumerator PlayAsync();
	}
}
