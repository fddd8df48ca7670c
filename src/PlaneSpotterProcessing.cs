/*
 * Looks up aircraft photos by ICAO hex through the photo API and shows the first photo's small and
 * large thumbnails, the photographer credit and the outside link in the HUD.
 * LoadPlaneSpotterImageDeets requests the metadata. On an error or an empty result it shows the
 * "not available" slugs; otherwise it loads the small thumbnail and then starts LoadLargeImage
 * with the same parsed result. The url field is shared state: LoadLargeImage reads it for its log
 * prefix, so it always names the latest metadata request. Each new photo sprite replaces the old
 * one, and the old sprite and its texture are destroyed first. Start must have found the
 * controllers before either coroutine runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Net;

using UnityEngine.Networking;
using UnityEngine.UI;
public class PlaneSpotterProcessing : MonoBehaviour
{

    private GameController.GameController gameController;
    private DataController.DataController dataController;

    // general API stuff
    private string url;
    /// <summary>
    /// Counts failed requests across every call, for the debug text; nothing here resets it.
    /// </summary>
    private int errorCount=0;
    private string webData;

    // Element Refs
    public HudElements hudElements;

    // some varibles ot hold image links, etc
    private string thumbLink;
    private string photoLink;
    private string thumbLgLink;

    
    public Uri planeSpotterExternalLink;
    // the photo sprites shown now; each is destroyed with its texture when the next one replaces it
    private Sprite smallSprite;
    private Sprite largeSprite;
    //event calls
    public PlaneSpotterEvents planeSpotterEvents;
    
    // Start is called before the first frame update
    void Start()
    {
        gameController = FindObjectOfType<GameController.GameController>();
        dataController = FindObjectOfType<DataController.DataController>();
    }

    public IEnumerator LoadPlaneSpotterImageDeets(string IcaoHex)
    {
        // The hex is appended to the path exactly as passed in.
        url = "https://api.planespotters.net/pub/photos/hex/" + IcaoHex;
        gameController.debugText.text = "LOADING PLANESPOTTER IMAGES FOR ICAO: " + IcaoHex;
        using (UnityWebRequest webRequest = UnityWebRequest.Get(url))
        {
            // The timeout, in seconds, comes from the player's settings.
            webRequest.timeout = dataController.GetPlayerTimeout();
            // Request and wait for the desired page.         
            webRequest.SetRequestHeader("Content-Type", "application/json");
            webRequest.SetRequestHeader("User-Agent", "DefaultBrowser");
            webRequest.SetRequestHeader("Cookie", String.Format("DummyCookie"));

            yield return webRequest.SendWebRequest();

            // The last path segment, which is the ICAO hex passed in, serves as the prefix of the
            // error logs.
            string[] pages = url.Split('/');
            int page = pages.Length - 1;

            // Errors are logged and counted but do not stop the coroutine; a failed request then
            // shows the "not available" slugs below.
            switch (webRequest.result)
            {
                case UnityWebRequest.Result.ConnectionError:
                case UnityWebRequest.Result.DataProcessingError:
                    Debug.LogError(pages[page] + ": Error: " + webRequest.error);
                    errorCount++;
                    gameController.debugText.text = " LOAD ERROR: [" + errorCount + "] : " + webRequest.error;
                    break;
                case UnityWebRequest.Result.ProtocolError:
                    Debug.LogError(pages[page] + ": HTTP Error: " + webRequest.error);
                    errorCount++;
                    gameController.debugText.text = " LOAD ERROR: [" + errorCount + "] : " + webRequest.error;
                    break;
                case UnityWebRequest.Result.Success:
                    break;
            }





            // The body is read even after a failure, so it can be shown in the empty-result debug
            // text.
            webData = webRequest.downloadHandler.text;
            // Only a successful reply is parsed; one without photos, however it is spaced, gets the
            // slugs too.
            PlaneSpotterApi.PlaneSpotterHexResult planeSpotterHexResult = webRequest.result == UnityWebRequest.Result.Success ? PlaneSpotterApi.PlaneSpotterHexResult.FromJson(webData) : null;
            if (planeSpotterHexResult?.Photos == null || planeSpotterHexResult.Photos.Length == 0)
            {
                // no photos: bring down the image slug
                hudElements.planeSpotterImageSmall.SetActive(false);
                hudElements.planeSpotterImageLarge.SetActive(false);
                hudElements.imageNotAvailableSm.SetActive(true);
                hudElements.imageNotAvailableLg.SetActive(true);
                hudElements.imageSlugSm.SetActive(true);
                hudElements.imageSlugLg.SetActive(true);
                if (webRequest.result == UnityWebRequest.Result.Success)
                    gameController.debugText.text = "Plane Spotter EMPTY Result: " + webData;

            }
            else
            {
                // Only the first photo in the result is used. photoLink has its backslashes
                // stripped.
                thumbLink = planeSpotterHexResult.Photos[0].Thumbnail.Src.OriginalString;
                thumbLgLink = planeSpotterHexResult.Photos[0].ThumbnailLarge.Src.OriginalString;
                photoLink = planeSpotterHexResult.Photos[0].Link.ToString().Replace("\\", "");
                // Yielding a plain object waits one frame before the thumbnail request starts.
                yield return webData;

                
                using (UnityWebRequest thumbnailRequest = UnityWebRequestTexture.GetTexture(thumbLink))
                {
                    // If the thumbnail request fails, the error is logged and counted, and the HUD
                    // images and slugs are left as they were.
                    yield return thumbnailRequest.SendWebRequest();

                    switch (thumbnailRequest.result)
                    {
                        case UnityWebRequest.Result.ConnectionError:
                        case UnityWebRequest.Result.DataProcessingError:
                            Debug.LogError(pages[page] + ": Error: " + thumbnailRequest.error);
                            errorCount++;
                            gameController.debugText.text = " LOAD ERROR: [" + errorCount + "] : " + thumbnailRequest.error;
                            break;
                        case UnityWebRequest.Result.ProtocolError:
                            Debug.LogError(pages[page] + ": HTTP Error: " + thumbnailRequest.error);
                            errorCount++;
                            gameController.debugText.text = " LOAD ERROR: [" + errorCount + "] : " + thumbnailRequest.error;
                            break;
                        case UnityWebRequest.Result.Success:


                            var texture = DownloadHandlerTexture.GetContent(thumbnailRequest);

                            // The sprite is built only when the URP sprite shader is found.
                            // Otherwise the texture is destroyed and the slugs are shown.
                            if (Shader.Find("Universal Render Pipeline/2D/Sprite-Lit-Default") != null)
                            {
                                hudElements.planeSpotterImageSmall.SetActive(true);
                                hudElements.planeSpotterImageLarge.SetActive(true);

                                hudElements.imageNotAvailableSm.SetActive(false);
                                hudElements.imageNotAvailableLg.SetActive(false);
                                hudElements.imageSlugSm.SetActive(false);
                                hudElements.imageSlugLg.SetActive(false);

                                // The image and the sprite rect use the thumbnail size that the
                                // API reports. A 200×133 thumbnail gives a 200×133 RectTransform
                                // and a rect from (0,0) to (200,133), with a bottom-centre pivot
                                // and 1 pixel per unit.
                                hudElements.planeSpotterImageSmall.GetComponent<RectTransform>().sizeDelta = new Vector2(planeSpotterHexResult.Photos[0].Thumbnail.Size.Width.Value, planeSpotterHexResult.Photos[0].Thumbnail.Size.Height.Value);
                                // The previous sprite and its texture are destroyed before being
                                // replaced, so repeated lookups do not pile up textures.
                                if (smallSprite != null)
                                {
                                    Destroy(smallSprite.texture);
                                    Destroy(smallSprite);
                                }
                                smallSprite = Sprite.Create(texture, new Rect(0, 0, planeSpotterHexResult.Photos[0].Thumbnail.Size.Width.Value, planeSpotterHexResult.Photos[0].Thumbnail.Size.Height.Value), new Vector2(.5f, 0f), 1f);
                                hudElements.planeSpotterImageSmall.GetComponent<Image>().sprite = smallSprite;
                                // call for the larger thumbnail
                                StartCoroutine(LoadLargeImage(thumbLgLink, planeSpotterHexResult));
                                // Unlike photoLink, the outside link keeps the raw link string,
                                // backslashes included.
                                hudElements.outsideLink = planeSpotterHexResult.Photos[0].Link.ToString();
                            }
                            else
                            {
                                // No sprite takes this texture, so it is freed here.
                                Destroy(texture);
                                hudElements.planeSpotterImageSmall.SetActive(false);
                                hudElements.planeSpotterImageLarge.SetActive(false);
                                hudElements.imageNotAvailableSm.SetActive(true);
                                hudElements.imageNotAvailableLg.SetActive(true);

                                hudElements.imageSlugSm.SetActive(true);
                                hudElements.imageSlugLg.SetActive(true);

                            }
                            break;
                    }

                }

            }
        }

    }
    /// <summary>
    /// Loads the large thumbnail into the large image and sets the photographer credit. On failure
    /// it logs and shows the large "not available" slugs, with no credit, in place of the large image.
    /// </summary>
    public IEnumerator LoadLargeImage(string uriImage, PlaneSpotterApi.PlaneSpotterHexResult planeSpotterHexResult)
    {
        using (UnityWebRequest largeThumbnailRequest = UnityWebRequestTexture.GetTexture(uriImage))
        {
            yield return largeThumbnailRequest.SendWebRequest();

            // The log prefix comes from the url field, which holds the most recent metadata
            // request.
            string[] pages = url.Split('/');
            int page = pages.Length - 1;

            if (largeThumbnailRequest.isNetworkError || largeThumbnailRequest.isHttpError)

            {
                Debug.Log(pages[page] + ": Error: " + largeThumbnailRequest.error);
                hudElements.planeSpotterImageLarge.SetActive(false);
                hudElements.imageNotAvailableLg.SetActive(true);
                hudElements.imageSlugLg.SetActive(true);
                hudElements.photographerCredit.text = "";

            }
            else
            {
                var texture = DownloadHandlerTexture.GetContent(largeThumbnailRequest);

                if (Shader.Find("Universal Render Pipeline/2D/Sprite-Lit-Default") != null)
                {

                    if (largeSprite != null)
                    {
                        Destroy(largeSprite.texture);
                        Destroy(largeSprite);
                    }
                    // The large sprite uses the reported ThumbnailLarge size with the same pivot
                    // and scale as the small one.
                    largeSprite = Sprite.Create(texture, new Rect(0, 0, planeSpotterHexResult.Photos[0].ThumbnailLarge.Size.Width.Value, planeSpotterHexResult.Photos[0].ThumbnailLarge.Size.Height.Value), new Vector2(.5f, 0f), 1f);
                    hudElements.planeSpotterImageLarge.GetComponent<Image>().sprite = largeSprite;
                    hudElements.photographerCredit.text = "image by " + planeSpotterHexResult.Photos[0].Photographer;
                    
                }
                else
                {
                    // Without the shader only the texture is freed; the large image and the credit
                    // keep their earlier contents.
                    Destroy(texture);
                }

            }
        }

    }

}//end class
