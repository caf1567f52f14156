using UnityEngine;

public class CostumesManager : MonoBehaviour
{  

    public Costume[] costumes;

    public Costume GetCostume(string code)
    {
        foreach (Costume costume in costumes)
        {
            if (costume.code == code)
            {
                return costume;
            }
        }
        throw new System.ArgumentException("Invalid costume code received");
    }

    public Costume GetArtCostume(string code)
    {
        foreach (Costume costume in costumes)
        {
            if (!costume.character && costume.code == code)
            {
                return costume;
            }
        }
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

    public Color GetColor(int playerNum)
    {
        Costume costume = GetCharacter(PlayerPrefs.GetString("p" + (playerNum + 1) + "character"));
        return costume.palette[0];
    }

}
