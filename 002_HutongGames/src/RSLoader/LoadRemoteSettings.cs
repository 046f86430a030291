/*
 * Turns a list of RemoteVariable descriptions into PlayMaker global variables named
 * "RemoteSettings/" plus a trimmed name. For each entry, SetGlobalValue finds or appends a global
 * of the matching type. It sets that global from Unity RemoteSettings under the entry's full name,
 * falling back to the DefaultValue text. Finally it applies the globals once more.
 */
using UnityEngine;
using System;
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;
using System.Xml.Serialization;
using System.Collections.Generic;

namespace RSLoader
{
    public class LoadRemoteSettings {
		/// <summary>
		/// Serializable description of one remote value. RSFill sets LoadOnce true and
		/// IsCrossPlatform false, while SetGlobalValue reads only the name, type and default.
		/// </summary>
		[Serializable]
		public class RemoteVariable
		{
			public string RemoteVariableName;
			public VariableTypeRS VarType;
			public string DefaultValue;
			public bool LoadOnce;
			public bool IsCrossPlatform;

			public RemoteVariable(string remoteVariableName, VariableTypeRS varType, string defaultValue, bool loadOnce, bool isCrossPlatform) {
                RemoteVariableName = remoteVariableName;
                VarType = varType;
                DefaultValue = defaultValue;
                LoadOnce = loadOnce;
                IsCrossPlatform = isCrossPlatform;
            }
            public RemoteVariable()
            {
            }
            
		}
        
        public List<RemoteVariable> RemoteVar;

        /// <summary>
        /// Names starting with "rennovia" are skipped. Every other name must be at least 8 characters
        /// long, because its first 8 characters are removed. For example, "ff_goo__speed" becomes
        /// "_speed", which maps to the global "RemoteSettings/_speed".
        /// </summary>
        public void SetGlobalValue(List<RemoteVariable> RemoteVar)
        {
            foreach (var variable in RemoteVar)
            {
                if (variable.RemoteVariableName.IndexOf("rennovia") == 0) continue;

                string RemoteSettingsName = variable.RemoteVariableName.Remove(0, 8);

                // Any VarType other than the three handled cases falls through the switch and sets
                // nothing.
                switch (variable.VarType)
                {
                    // DefaultValue must parse with int.Parse, for example "1" for a stored true
                    // bool, and it is parsed even when RemoteSettings has the key.
                    case VariableTypeRS.IntType:
                        {
                            // A missing global is created by copying IntVariables into an array
                            // one longer and appending the new FsmInt last. For example, 5
                            // existing ints become 6.
                            FsmInt temp = FsmVariables.GlobalVariables.FindFsmInt("RemoteSettings/" + RemoteSettingsName);
                            if (temp == null)
                            {
								FsmInt[] fsmIntArr1 = new FsmInt[FsmVariables.GlobalVariables.IntVariables.Length + 1];
								for (int i = 0; i < fsmIntArr1.Length - 1; i++)
									fsmIntArr1[i] = FsmVariables.GlobalVariables.IntVariables[i];
								fsmIntArr1[fsmIntArr1.Length - 1] = new FsmInt("RemoteSettings/" + RemoteSettingsName);
								FsmVariables.GlobalVariables.IntVariables = fsmIntArr1;
                                temp = FsmVariables.GlobalVariables.FindFsmInt("RemoteSettings/" + RemoteSettingsName);
                                FsmVariables.GlobalVariables.ApplyVariableValues(FsmVariables.GlobalVariables);
                            }

                            // The value comes from RemoteSettings under the full, untrimmed name,
                            // or DefaultValue when the key is missing there.
                            temp.Value = RemoteSettings.GetInt(variable.RemoteVariableName, int.Parse(variable.DefaultValue));
                        }
                        break;
                    // String globals follow the same find-or-append steps, and the default is used
                    // as text without parsing.
                    case VariableTypeRS.StringType:
                        {
                                FsmString temp = FsmVariables.GlobalVariables.FindFsmString("RemoteSettings/" + RemoteSettingsName);
                                if (temp == null)
                                {
                                    FsmString[] fsmStrArr1 = new FsmString[FsmVariables.GlobalVariables.StringVariables.Length + 1];
                                    for (int i = 0; i < fsmStrArr1.Length - 1; i++)
                                        fsmStrArr1[i] = FsmVariables.GlobalVariables.StringVariables[i];
                                    fsmStrArr1[fsmStrArr1.Length - 1] = new FsmString("RemoteSettings/" + RemoteSettingsName);
                                    FsmVariables.GlobalVariables.StringVariables = fsmStrArr1;
                                    temp = FsmVariables.GlobalVariables.FindFsmString("RemoteSettings/" + RemoteSettingsName);
                                    FsmVariables.GlobalVariables.ApplyVariableValues(FsmVariables.GlobalVariables);
                                }

                                temp.Value = RemoteSettings.GetString(variable.RemoteVariableName, variable.DefaultValue);
                            }
                        break;
                    // DefaultValue is parsed with float.Parse under the current culture, the same
                    // culture RSFill used with ToString when building it.
                    case VariableTypeRS.FloatType:
                        {
                            FsmFloat temp = FsmVariables.GlobalVariables.FindFsmFloat("RemoteSettings/" + RemoteSettingsName);
                                if (temp == null)
                                {
                                    FsmFloat[] fsmFloatArr1 = new FsmFloat[FsmVariables.GlobalVariables.FloatVariables.Length + 1];
                                    for (int i = 0; i < fsmFloatArr1.Length - 1; i++)
                                        fsmFloatArr1[i] = FsmVariables.GlobalVariables.FloatVariables[i];
                                    fsmFloatArr1[fsmFloatArr1.Length - 1] = new FsmFloat("RemoteSettings/" + RemoteSettingsName);
                                    FsmVariables.GlobalVariables.FloatVariables = fsmFloatArr1;
                                    temp = FsmVariables.GlobalVariables.FindFsmFloat("RemoteSettings/" + RemoteSettingsName);
                                    FsmVariables.GlobalVariables.ApplyVariableValues(FsmVariables.GlobalVariables);
                                }

                                temp.Value = RemoteSettings.GetFloat(variable.RemoteVariableName, float.Parse(variable.DefaultValue));
                            }
                        break;
                }
            }

            // The final apply runs after all entries, and its exceptions are logged by message
            // only; exceptions inside the loop above are not caught here.
            try
            {
                FsmVariables.GlobalVariables.ApplyVariableValues(FsmVariables.GlobalVariables);
            } catch(Exception e) {
                Debug.Log(e.Message);
            }
        }
	}
}
