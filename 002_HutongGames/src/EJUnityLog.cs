/*
 * Gathers errors, exceptions, asserts and plain log messages from Unity's threaded log callback
 * into one text report returned by ToString; warnings are ignored.
 */
using UnityEngine;

using System;

using System.Text;





public class EJUnityLog 

{

	StringBuilder content; 





	public EJUnityLog ()

	{

		content = new StringBuilder("##############################################################\nUNITY LOG\n##############################################################\n(WARNINGS DISABLED)\n\n");



		Application.logMessageReceivedThreaded += HandleLog; 

	}





	void HandleLog(string condition, string stackTrace, LogType type)

	{

		switch (type)

		{

			case LogType.Error:

			case LogType.Exception:

			case LogType.Assert:

				// The callback can run off the main thread, so appends and ToString lock the same
				// StringBuilder, which is never reassigned.
				lock (content)
				{
					// Only the " !!!" literal is padded, giving !!! ERROR followed by 146 tildes
					// and " !!!".
					content.AppendLine ("!!! " + type.ToString().ToUpper() + " !!!".PadLeft (150, '~'));

					// The tag is the type's first three letters, as in 12:04:09[EXC] >>> message.
					content.AppendLine (DateTime.Now.ToString ("HH:mm:ss") + "[" + type.ToString().ToUpper().Substring (0, 3) + "] >>> " + condition);

					content.AppendLine (stackTrace);
				}

				break;

			case LogType.Log:

				lock (content)
				{
					content.AppendLine (DateTime.Now.ToString ("HH:mm:ss") + "[" + type.ToString ().ToUpper ().Substring (0, 3) + "] >>> " + condition);
				}

				break;

		}

	}





	public override string ToString()

	{

		lock (content)
		{
			return content.ToString();
		}

	}

}
