/*
 * Keeps a text report of remote settings stored in PlayerPrefs, rebuilt on each OnRemotesProcessed
 * event and returned by ToString. Before the first event it holds only the banner and an [EMPTY]
 * line.
 */
using UnityEngine;

using System.Text;



using System;



public class EJRemotesLog  

{

    StringBuilder content;



    public EJRemotesLog()

    {

        content = new StringBuilder("##############################################################\nREMOTE SETTINGS\n##############################################################\n\n");

        content.AppendLine("[EMPTY]");



        // Each event replaces content with a fresh banner, so only the latest data is reported.
        RSFill.OnRemotesProcessed += (rsData) =>

        {

            content = new StringBuilder("##############################################################\nREMOTE SETTINGS\n##############################################################\n\n");



            foreach (var keyObj in rsData.RSKeys)

            {

                if (keyObj.Key.Contains("_app_"))

                    continue;



                // Dropping the first 8 characters of Name gives the PlayerPrefs key, so Name needs
                // at least 8 characters. Only keys already stored produce a line, labelled with
                // the full Name padded to 100 characters.
                string name = keyObj.Name.Remove(0, 8);

                if (PlayerPrefs.HasKey(name))

                {

                    switch (keyObj.Type)

                    {

                        case "bool":

                            // Bools are stored as ints, so only 1 prints true; unlisted types are
                            // read as ints.
                            content.AppendLine(keyObj.Name.PadRight(100) + (PlayerPrefs.GetInt(name) == 1 ? "true" : "false"));

							break;

						case "string":

							content.AppendLine(keyObj.Name.PadRight(100) + PlayerPrefs.GetString(name));

							break;

                        case "float":

                            content.AppendLine(keyObj.Name.PadRight(100) + PlayerPrefs.GetFloat(name));

                            break;

						default:

							content.AppendLine(keyObj.Name.PadRight(100) + PlayerPrefs.GetInt(name));

							break;

                    }

                }

            }



        };

    }





    public override string ToString()

    {

        return content.ToString();

    }





}
