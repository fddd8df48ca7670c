// Stand-in for Crosstales.FB (Crosstales File Browser): the native folder dialog answered from $FOLDER_DIALOG_RESULT.
using System;
using UnityEngine;

namespace Crosstales.FB
{
    public class FileBrowser : MonoBehaviour
    {
        static FileBrowser instance;

        // Never null: a hidden instance (not in the scene) is made on demand.
        public static FileBrowser Instance
        {
            get
            {
                if (instance == null)
                {
                    var go = new GameObject("FileBrowser");
                    Engine.MarkAsset(go);
                    instance = go.AddComponent<FileBrowser>();
                }
                return instance;
            }
        }

        // The chosen folder, or "" when the dialog is cancelled ($FOLDER_DIALOG_RESULT unset).
        public string OpenSingleFolder(string title = "", string directory = "")
        {
            return Environment.GetEnvironmentVariable("FOLDER_DIALOG_RESULT") ?? "";
        }
    }
}
