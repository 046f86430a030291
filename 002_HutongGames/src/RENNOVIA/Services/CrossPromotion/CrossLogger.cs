// The maker's log for the cross-promotion services: "[owner] text" in the owner's colour, the text parts joined as they
// come, logged as info, warning or error.
using System.Text;
using UnityEngine;

namespace RENNOVIA.Services.CrossPromotion
{
	public static class CrossLogger
	{
		public enum MessageType
		{
			Info,
			Warning,
			Error
		}

		public static void LogMsg(MessageType type, Color color, string owner, params object[] text)
		{
			Color32 c = color;
			StringBuilder msg = new StringBuilder();
			msg.Append("<color=#").Append(c.r.ToString("X2")).Append(c.g.ToString("X2")).Append(c.b.ToString("X2")).Append(">[")
				.Append(owner).Append("]</color> ");
			if (text != null)
			{
				foreach (object part in text)
				{
					msg.Append(part);
				}
			}

			switch (type)
			{
				case MessageType.Warning:
					Debug.LogWarning(msg.ToString());
					break;
				case MessageType.Error:
					Debug.LogError(msg.ToString());
					break;
				default:
					Debug.Log(msg.ToString());
					break;
			}
		}

		public static void LogInfoMsg(string owner, params object[] text)
		{
			LogMsg(MessageType.Info, Color.white, owner, text);
		}

		public static void LogErrorMsg(string owner, params object[] text)
		{
			LogMsg(MessageType.Error, Color.red, owner, text);
		}
	}
}
