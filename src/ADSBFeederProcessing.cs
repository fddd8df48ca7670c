/*
 * Downloads the aircraft list from a local receiver and passes it to DataController for
 * processing. Start caches the scene's GameController and DataController, and
 * LoadFromDirectFeedAsync uses both, so it must not run before Start. The coroutine shows the
 * download's progress in gameController.debugText each frame. On a connection or protocol error it
 * sets gameController.isGoodReturn to false. Otherwise it sets isGoodReturn to true and waits for
 * DataController.ProcessAdsbxApiData on the raw JSON and the elapsed time.
 */
using System;
using System.Collections;
using GameController;
using DataController;
using UnityEngine;
using UnityEngine.Networking;
using Debug = UnityEngine.Debug;

    public class ADSBFeederProcessing : MonoBehaviour
    {
        // status tracker
        public int stepNumber;

        // url and webData
        private string url;
        private string webData;

        // globals
        private GameController.GameController gameController;
        private DataController.DataController dataController;


        private void Start()
        {
            gameController = FindObjectOfType<GameController.GameController>();
            dataController = FindObjectOfType<DataController.DataController>();
        }

        #region GET from local dump 1090 receiver //backup
        
        /// <summary>
        /// Runs the download as a coroutine on this component, so it stops if the component's
        /// object is disabled or destroyed.
        /// </summary>
        void GetFeedReturns()
        {
            StartCoroutine(LoadFromDirectFeedAsync());
        }

        #endregion
        
        #region COROUTINES for Jumping where ADSBFeederApi takes us
        
        public IEnumerator LoadFromDirectFeedAsync()
        {
            DateTime startTime = DateTime.Now;
            
            gameController.debugText.text = "DOWNLOADING DATA [TYPE/asyc]";


            // The address setting is used as given, followed by the tar1090 aircraft path.
            url = dataController.playerSettings.directFeedIpAddress + "/tar1090/data/aircraft.json";

            using (UnityWebRequest webRequest = UnityWebRequest.Get(url))
            {

                // UnityWebRequest.timeout is in seconds; 0 means no timeout.
                webRequest.timeout = dataController.GetPlayerTimeout();
                
                // updates messages in the text element
                gameController.debugText.text = "DOWNLOADING DATA [TYPE/asyc]";

                UnityWebRequestAsyncOperation operation = webRequest.SendWebRequest();

                // Yields once per frame until done. Progress runs from 0 to 1, so 0.5 shows as
                // 50%.
                while (!operation.isDone)
                {
                    gameController.debugText.text = "DOWNLOADING DATA [TYPE/asyc] " + (operation.progress * 100) + "%";
                    yield return null;
                }

                // Any other result, such as success or a data processing error, takes the else
                // branch.
                if (webRequest.result == UnityWebRequest.Result.ConnectionError ||
                    webRequest.result == UnityWebRequest.Result.ProtocolError)
                {
                    gameController.debugText.text = "[ DOWNLOADING ERROR : " + webRequest.error + " ]";
                    gameController.isGoodReturn = false;
                }
                else
                {
                    string webData = webRequest.downloadHandler.text;
                        // pull the return and see if we got a good hit...
                        ADSBFeeder.DirectFeedReturn adsbFeeder = ADSBFeeder.DirectFeedReturn.FromJson(webData);

                        // end the process and time
                        TimeSpan endProcessTime = DateTime.Now - startTime;
                        gameController.debugText.text = "DOWNLOADING COMPLETE in " + endProcessTime.TotalSeconds;
                        gameController.isGoodReturn = true;
                        // Waits for processing to finish before this coroutine ends. It receives
                        // the raw text, not the parsed object.
                        yield return StartCoroutine(dataController.ProcessAdsbxApiData(webData, endProcessTime, false));
                    
                }
            }
        }

        
        #endregion
        


    }
