/*
 * Looks up costumes by code with linear scans of the costumes collection, keeping art costumes and
 * characters apart by the character flag.
 */
using UnityEngine;

public partial class CostumesManager : MonoBehaviour
{  

    public Costume GetArtCostume(string code)
    {
        foreach (Costume costume in costumes)
        {
            if (!costume.character && costume.code == code)
            {
                return costume;
            }
        }
        // The first match wins, so duplicate codes resolve to the earliest entry; no match throws
        // rather than returning null.
        throw new System.ArgumentException("Invalid art costume code received");
    }

    public Costume GetCharacter(string code) //only looks for characters; also for getting a character name deom code.
    {
        foreach (Costume costume in costumes)
        {
            if (costume.character && costume.code == code)
            {
                return costume;
            }
        }
        throw new System.ArgumentException("Invalid character code received");
    }

}
