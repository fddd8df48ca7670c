/*
 * Cycles keyboard focus through the ordered inputs list with Tab and Shift+Tab, wrapping at both
 * ends. Start focuses the first field, and Update moves inputIndex and then selects the field it
 * lands on.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DataController;
using TMPro;

public class CanvasNav : MonoBehaviour
{
    public List<TMP_InputField> inputs;
    public int inputIndex;

    // Start is called before the first frame update
    void Start()
    {
        if (inputs != null && inputs.Count > 0)
        {
            inputs[0].Select();
            inputIndex = 0;
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Canvas tab text input navigation
        if (Input.GetKeyDown(KeyCode.Tab) && inputs.Count > 1)
        {
            
            if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
            {
                if (inputIndex <= 0)
                { 
                    // Shift+Tab wraps backwards: with 3 inputs at index 0, the index becomes 3 and
                    // then 2, so the last field is selected.
                    inputIndex = inputs.Count;
                }
                inputIndex -= 1;


                inputs[inputIndex].Select();
            }
            else
            {
                // Tab wraps forwards: with 3 inputs at index 2, 3 <= 3 holds, so the index becomes
                // -1 and then 0.
                if (inputs.Count <= inputIndex + 1)
                {
                    inputIndex = -1;
                }
                inputIndex += 1;

                inputs[inputIndex].Select();
            }
            
        }
    }
}
