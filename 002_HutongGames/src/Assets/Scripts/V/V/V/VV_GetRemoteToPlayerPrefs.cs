/*
 * Copies values from Unity Remote Settings into PlayerPrefs when the state machine enters this
 * action's state. Entries run in array order and are converted by each entry's type, so a later
 * entry with the same preferences key overwrites an earlier one.
 */
using System;
using UnityEngine;
using HutongGames.PlayMaker;


namespace Assets.Scripts.V.V.V
{
	[ActionCategory("V.V.V")]
	public class VV_GetRemoteToPlayerPrefs : FsmStateAction
	{
		public RemoteToPrefsModel[] RemoteToPrefs;
		
		public override void OnEnter()
		{
			foreach (RemoteToPrefsModel remoteToPref in RemoteToPrefs)
			{
				switch (remoteToPref.Type)
				{
					case KeyType.None:
						break;
					case KeyType.Int:
						PlayerPrefs.SetInt(remoteToPref.PlayerPrefsKey.Value,
							RemoteSettings.GetInt(remoteToPref.RemoteKey.Value));
						break;
					case KeyType.String:
						PlayerPrefs.SetString(remoteToPref.PlayerPrefsKey.Value,
							RemoteSettings.GetString(remoteToPref.RemoteKey.Value));
						break;
					// Bools are stored as strings via ToString, so readers must use GetString and
					// compare against "True" or "False", not GetInt.
					case KeyType.Bool:
						PlayerPrefs.SetString(remoteToPref.PlayerPrefsKey.Value,
							RemoteSettings.GetBool(remoteToPref.RemoteKey.Value).ToString());
						break;
					case KeyType.Float:
						PlayerPrefs.SetFloat(remoteToPref.PlayerPrefsKey.Value,
							RemoteSettings.GetFloat(remoteToPref.RemoteKey.Value));
						break;
					default:
						throw new ArgumentOutOfRangeException();
				}
			}
			Finish();
		}
	}

	public class RemoteToPrefsModel
	{
		public FsmString RemoteKey;
		public FsmString PlayerPrefsKey;
		public KeyType Type;
	}
}
