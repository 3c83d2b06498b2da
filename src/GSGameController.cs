/*
 * Runs a color-word matching game: a color name is shown tinted with a color, and the player
 * clicks left to claim the tint matches the word or right to claim it does not. StartGame fills
 * two working lists, names and RGBA codes, from the preset for the chosen difficulty, then
 * shuffles each list on its own, so the name and code at the same index are paired by chance.
 * ShowNextColor consumes index 0 of both lists and refills them when empty; PlayerMatchTest scores
 * the claim against the fixed name-to-code pairs and moves on.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class GSGameController : MonoBehaviour
{
    public TextMeshPro txt_Color;

    public TextMeshPro txt_Satellite;

    /// <summary>
    /// Selects which preset pair ResetLists copies; only 1 to 4 have presets.
    /// </summary>
    public int nDifficultyLevel = 1;


    public List<string> list_Colors;


    public List<string> list_ColorCodes;


    /// <summary>
    /// Preset names for each difficulty line up by index with the matching code list, each code a
    /// comma-separated R,G,B,A string; the levels hold 3, 6, 9 and 11 colors.
    /// </summary>
    private List<string> list_CorrectColors_d1 = new List<string>(){
        "Red",
        "Green",
        "Blue"
    };

    private List<string> list_CorrectColorCodes_d1 = new List<string>(){
        "255,0,0,255",
        "0,255,0,255",
        "0,0,255,255"
    };

    private List<string> list_CorrectColors_d2 = new List<string>(){
        "Red",
        "Green",
        "Blue",
        "Yellow",
        "Purple",
        "Cyan"
    };

    private List<string> list_CorrectColorCodes_d2 = new List<string>(){
        "255,0,0,255",
        "0,255,0,255",
        "0,0,255,255",
        "255,255,0,255",
        "255,0,255,255",
        "0,255,255,255"
    };

    private List<string> list_CorrectColors_d3 = new List<string>(){
        "Red",
        "Green",
        "Blue",
        "Yellow",
        "Purple",
        "Cyan",
        "Orange",
        "Pink",
        "White"
    };

    private List<string> list_CorrectColorCodes_d3 = new List<string>(){
        "255,0,0,255",
        "0,255,0,255",
        "0,0,255,255",
        "255,255,0,255",
        "255,0,255,255",
        "0,255,255,255",
        "255,115,0,255",
        "255,65,170,255",
        "255,255,255,255"
    };

    private List<string> list_CorrectColors_d4 = new List<string>(){
        "Red",
        "Green",
        "Blue",
        "Yellow",
        "Purple",
        "Cyan",
        "Orange",
        "Pink",
        "White",
        "Brown",
        "Gray"
    };

    private List<string> list_CorrectColorCodes_d4 = new List<string>(){
        "255,0,0,255",
        "0,255,0,255",
        "0,0,255,255",
        "255,255,0,255",
        "255,0,255,255",
        "0,255,255,255",
        "255,115,0,255",
        "255,65,170,255",
        "255,255,255,255",
        "105,30,0,255",
        "80,80,80,255"
    };

    /// <summary>
    /// Set by StartGame; Update ignores clicks until then.
    /// </summary>
    private bool bGameStarted;

    /// <summary>
    /// Name and code last shown by ShowNextColor, read by PlayerMatchTest to decide whether they
    /// form a true pair.
    /// </summary>
    private string sCurrentColorName;
    private string sCurrentColorCode;


    private string sLastColorName;
    private string sLastColorCode;

    // Start is called on the frame when a script is enabled just before
    // any of the Update methods is called the first time.
    void Start()
    {
        // The working lists are created here, so StartGame must not run before Start.
        list_Colors = new List<string>();
        list_ColorCodes = new List<string>();
    }

    /// <summary>
    /// Difficulty is stored before SetupNewGame because ResetLists reads it to pick the preset.
    /// </summary>
    public void StartGame(int nDifficultyIn)
    {
        bGameStarted = true;
        nDifficultyLevel = nDifficultyIn;
        SetupNewGame();
        ShowNextColor();
    }

    public void SetupNewGame()
    {
        ResetLists();
        RandomizeLists();
    }

    public void ResetLists()
    {
        list_Colors.Clear();
        list_ColorCodes.Clear();

        // Any level other than 1 to 4 matches no branch and leaves both lists empty.
        if (nDifficultyLevel == 1) 
        {
            for (int i = 0; i < list_CorrectColors_d1.Count; i++)
            {
                list_Colors.Add(list_CorrectColors_d1[i]);
            }            
            for (int i = 0; i < list_CorrectColorCodes_d1.Count; i++)
            {
                list_ColorCodes.Add(list_CorrectColorCodes_d1[i]);
            }            
        }
        if (nDifficultyLevel == 2)
        {
            for (int i = 0; i < list_CorrectColors_d2.Count; i++)
            {
                list_Colors.Add(list_CorrectColors_d2[i]);
            }            
            for (int i = 0; i < list_CorrectColorCodes_d2.Count; i++)
            {
                list_ColorCodes.Add(list_CorrectColorCodes_d2[i]);
            }
        }
        if (nDifficultyLevel == 3)
        {
            for (int i = 0; i < list_CorrectColors_d3.Count; i++)
            {
                list_Colors.Add(list_CorrectColors_d3[i]);
            }            
            for (int i = 0; i < list_CorrectColorCodes_d3.Count; i++)
            {
                list_ColorCodes.Add(list_CorrectColorCodes_d3[i]);
            }
        }
        if (nDifficultyLevel == 4)
        {
            for (int i = 0; i < list_CorrectColors_d4.Count; i++)
            {
                list_Colors.Add(list_CorrectColors_d4[i]);
            }            
            for (int i = 0; i < list_CorrectColorCodes_d4.Count; i++)
            {
                list_ColorCodes.Add(list_CorrectColorCodes_d4[i]);
            }
        }
    }

    /// <summary>
    /// Each list is shuffled by repeatedly moving a random remaining entry to a new list; the two
    /// lists use separate draws, so the first name and first code agree only by chance, which is
    /// what gives the player something to judge.
    /// </summary>
    public void RandomizeLists()
    {
        List<string> new_list = new List<string>();

        int nCount = list_Colors.Count;

        for (int i = 0; i < nCount; i++)
        {
            int j = Random.Range(0, list_Colors.Count);
            new_list.Add(list_Colors[j]);
            list_Colors.RemoveAt(j);
        }
        list_Colors.Clear();
        list_Colors = new_list;

        List<string> new_list2 = new List<string>();

        nCount = list_ColorCodes.Count;
        for (int i = 0; i < nCount; i++)
        {
            int k = Random.Range(0, list_ColorCodes.Count);
            new_list2.Add(list_ColorCodes[k]);
            list_ColorCodes.RemoveAt(k);
        }
        list_ColorCodes.Clear();
        list_ColorCodes = new_list2;
    }

    public void ShowNextColor()
    {
        string sColorName;
        string sColorCode;
        if (list_Colors.Count > 1)
        {
            sColorName = list_Colors[0];
            sColorCode = list_ColorCodes[0];
        }
        else
        {
            sColorName = list_Colors[0];
            sColorCode = list_ColorCodes[0];
        }
        sCurrentColorName = sColorName;
        sCurrentColorCode = sColorCode;

        // Only the first three fields are parsed and alpha is always drawn as 255; for
        // "255,115,0,255" the text is tinted R255 G115 B0.
        string[] sCodes = sColorCode.Split(',');
        int nR = int.Parse(sCodes[0]);
        int nG = int.Parse(sCodes[1]);
        int nB = int.Parse(sCodes[2]);
        
        txt_Color.color = new Color32((byte)nR, (byte)nG, (byte)nB, 255);

        txt_Color.text = sColorName;
        

        // Removing the shown pair keeps the two lists in step; once empty they are rebuilt and
        // reshuffled, so play cycles through fresh orders indefinitely.
        list_Colors.RemoveAt(0);
        list_ColorCodes.RemoveAt(0);
        if (list_Colors.Count == 0) 
        {
            ResetLists();
            RandomizeLists();
        }
    }

    private void CorrectAnswer()
    {
        Debug.Log("Correct");
    }

    private void WrongAnswer()
    {
        Debug.Log("Wrong");
    }

    /// <summary>
    /// bMatchClaim is the player's answer (true from a left click); the answer is right when it
    /// equals whether the current name and code form one of the eleven preset pairs, e.g. name
    /// "Green" with code "0,0,255,255" is not a pair, so a right click scores correct.
    /// </summary>
    private void PlayerMatchTest(bool bMatchClaim)
    {
        bool bMatching = false;

        if (sCurrentColorName == "Red" && sCurrentColorCode == "255,0,0,255")
        {
            bMatching = true;
        }
        if (sCurrentColorName == "Green" && sCurrentColorCode == "0,255,0,255")
        {
            bMatching = true;
        }
        if (sCurrentColorName == "Blue" && sCurrentColorCode == "0,0,255,255")
        {
            bMatching = true;
        }
        if (sCurrentColorName == "Yellow" && sCurrentColorCode == "255,255,0,255")
        {
            bMatching = true;
        }
        if (sCurrentColorName == "Purple" && sCurrentColorCode == "255,0,255,255")
        {
            bMatching = true;
        }
        if (sCurrentColorName == "Cyan" && sCurrentColorCode == "0,255,255,255")
        {
            bMatching = true;
        }
        if (sCurrentColorName == "Orange" && sCurrentColorCode == "255,115,0,255")
        {
            bMatching = true;
        }
        if (sCurrentColorName == "Pink" && sCurrentColorCode == "255,65,170,255")
        {
            bMatching = true;
        }
        if (sCurrentColorName == "White" && sCurrentColorCode == "255,255,255,255")
        {
            bMatching = true;
        }
        if (sCurrentColorName == "Brown" && sCurrentColorCode == "105,30,0,255")
        {
            bMatching = true;
        }
        if (sCurrentColorName == "Gray" && sCurrentColorCode == "80,80,80,255")
        {
            bMatching = true;
        }

        if (bMatchClaim == bMatching)
        {
            CorrectAnswer();
        }
        else
        {
            WrongAnswer();
        }

        // The next color is shown whether the answer was right or wrong.
        ShowNextColor();
    }


    // Update is called once per frame
    void Update()
    {
        // Left mouse claims a match, right mouse claims a mismatch; left wins if both go down on
        // the same frame.
        if (bGameStarted == true)
        {
            if (Input.GetMouseButtonDown(0))
            {
                PlayerMatchTest(true);
            }
            else if (Input.GetMouseButtonDown(1))
            {
                PlayerMatchTest(false);
            }
        }
    }
}
