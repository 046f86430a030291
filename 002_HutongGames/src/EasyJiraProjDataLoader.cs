/*
 * Fetches one project's details from a remote server in a coroutine and keeps its name and
 * unreleased versions. LoadDataCoroutine fills an EJProjData in place, so its properties are only
 * meaningful once the coroutine ends; each version is stored as an EJProjVersionData pair of ID
 * and name.
 */
using System.Collections;

using System.Collections.Generic;

using UnityEngine;

using UnityEngine.Networking;



using LitJson;

using UnrealByte.MiniJSON;

using System;





public class EJProjData

{

    //PROPERTIES



    public string Name { get; private set; }

    public List<EJProjVersionData> Versions { get; private set; }





    public EJProjData ()

    {

        Versions = new List<EJProjVersionData>();

    }



    /// <summary>
    /// On a network or HTTP error the response is logged and Name and Versions keep their earlier
    /// values; the using block disposes the request when the coroutine ends.
    /// </summary>
    public IEnumerator LoadDataCoroutine ( UnrealByte.EasyJira.JiraConnect jira, UnrealByte.EasyJira.JiraSettings settings, string projectKey)

    {

        string encodedCredentials = UnrealByte.EasyJira.JiraConnect.GenerateBasicAuth(settings.jiraUser, settings.jiraPassword);

        string jiraProjectURL = settings.getJiraProjectURL() + "/" + projectKey;



        using (UnityWebRequest request = new UnityWebRequest(jiraProjectURL, UnityWebRequest.kHttpVerbGET))
        {

            request.downloadHandler = new DownloadHandlerBuffer();

            request.SetRequestHeader("Authorization", "Basic " + encodedCredentials);

            request.SetRequestHeader("Content-Type", "application/json");



            yield return request.Send();

            if (request.isNetworkError || request.isHttpError)

            {

                Debug.Log("[EasyJira] " + request.responseCode + " - " + request.downloadHandler.text);

            }

            else

            {

                // Cleared only after a successful response, so a reload replaces the list rather
                // than adding to it.
                Versions.Clear();



                JsonData data = JsonMapper.ToObject (request.downloadHandler.text);

                JsonData versions = data ["versions"];

                if (versions != null)

                {

                    for (int i = 0; i < versions.Count; i++)

                    {

                        try

                        {

                            // A version is kept only when released parses as false; an entry with
                            // missing or unparsable fields is skipped by the empty catch and the
                            // loop goes on.
                            bool released = bool.Parse(versions[i]["released"].ToString());

                            if (!released)

                                Versions.Add(new EJProjVersionData (versions[i]["id"].ToString(), versions[i]["name"].ToString()));



                        }

                        catch { }

                    }

                }



            

                try {

                    Name = data ["name"].ToString ();

                } catch {

                    // [NULL] marks a response whose name could not be read.
                    Name = "[NULL]";

                }



        }
        }

    }

}





public class EJProjVersionData

{

    public EJProjVersionData (string newID, string newName)

    {

        ID = newID;

        Name = newName;

    }





    public string ID { get; private set; }

    public string Name { get; private set; }

}
