/*
 * Opens URL in the platform browser only when it is non-empty and the regex finds an http or https
 * address in it.
 */
using UnityEngine;
using System.Text.RegularExpressions;

namespace HutongGames.PlayMaker.Actions
{
	public class OpenWebPage : FsmStateAction
	{
		public FsmString URL = new FsmString();

		public override void OnEnter ()
		{
			string pattern = @"(http|https):\/\/[\w\-_]+(\.[\w\-_]+)+([\w\-\.,@?^=%&amp;:/~\+#]*[\w\-\@?^=%&amp;/~\+#])?";
			Regex validUrl = new Regex(pattern);


			if (!URL.IsNone && URL.Value.Length>0)
			{	
				MatchCollection matches = validUrl.Matches (URL.Value);
				// Any match counts rather than a whole-string match, so text that contains an
				// address opens the entire string.
				if (matches.Count>0)
					Application.OpenURL (URL.Value);
			}
			Finish();
		}
	}
}
