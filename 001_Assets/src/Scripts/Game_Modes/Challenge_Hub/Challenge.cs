using UnityEngine;

public class Challenge : MonoBehaviour {
	
	//the coordinates that ChallengeDisplay should position this
	//x and y are the pairs
	public Vector2 coord = Vector2.zero;
	
	//name and description of the challenge
	public string name = "Unnamed Challenge";
	public string description = "Beat this challenge!";
	
	// clear times needed for each medal
	public float[] clearTimes;
	
	//is this challenge unlocked?
	public bool unlocked;
	//is this one complete?
	public bool complete;
	
	bool initialized;
	
	//the best medal earned, -1 if none
	public int completeRating = -1;
	
	//the actual record time
	//we check the medal times against this
	public float recordTime = -1;
	
	//the medal particle spray prefab
	//assigned in inspector
	public GameObject medalParticle;
	
	//which difficulty is this challenge?
	//-1: not set
	//0 to 3: index into ChallengeDisplay's difficulty colors
	public int difficulty = -1;
	
	//what number panel is this one?
	public int fragmentNum = -1;
	public Color difficultyColor;
	
	//what achievements does completing this unlock?
	public string[] achievements = new string[0];
	public string[] unlocks = new string[0];
	
	//assign these in the inspector
	//medalSprite needs 3 entries, one per medal
	public SpriteRenderer[] medalSprite = new SpriteRenderer[0];
	public SpriteRenderer[] slotSprite = new SpriteRenderer[0];
	
	//the scene this challenge belongs to;
	//a challenge without one can't be unlocked
	public string targetScene = string.Empty;
	public int targetChallenge = -1;
	
	// Use this for initialization
	void Start ()
	{
		// is the difficulty properly set?
		// let's randomly assign it if it's not in the inspector.
		if( difficulty < 0 || difficulty > 3 )
			difficulty = Random.Range( 0, 4 );
		
		if(!initialized)
		{
			//set the unlocked status
		    SetUnlocked(unlocked);
		   
		    //set the completed status
			SetComplete(completeRating);
		}
	}

	public void SetUnlocked(bool newUnlocked)
	{
	    unlocked = newUnlocked && targetScene != string.Empty;
	    
	    foreach (SpriteRenderer slot in slotSprite) {
	        slot.enabled = unlocked;
	    }
	    
	    SetColor();
	}
	
    public void SetComplete(int newRating)
    {
		complete = newRating >= 0;
		if(completeRating == -1 && complete)
		{
			for(int i = 0; i < achievements.Length; i++)
				AchievementTracker.CompleteAchievement(achievements[i]);
			for(int i = 0; i < unlocks.Length; i++)
				UnlockTracker.SetUnlocked(unlocks[i]);
		}
		if(newRating > completeRating)
			completeRating = newRating;
			
        if (gameObject.GetComponent<SpriteRenderer>() != null &&
            newRating >= 0)
            gameObject.GetComponent<SpriteRenderer>().color = new Color(1,1,1,0.1f);
		
		// turn on a medal for each rating level up to completeRating.
		// if it's -1, no medal will appear.
		for( int i = 0; i < completeRating + 1; i++ )
			medalSprite[i].enabled = true;
		
		// turn off the rest of the medals.
		for( int i = completeRating + 1; i < 3; i++ )
			medalSprite[i].enabled = false;
		
		if(!initialized)
			initialized = true;
    }
	
	// same as above but works out the rating from the record time
	public void SetComplete(bool newRating)
	{
		// figure out what medal we got by series of comparisons
		if( recordTime >= 0 )
		{
			if(recordTime <= clearTimes[2])
				SetComplete(2);
			else if(recordTime <= clearTimes[1])
				SetComplete(1);
			else if(recordTime <= clearTimes[0])
				SetComplete(0);
			else
				SetComplete(-1);
		}
		else
			SetComplete(-1);
	}

	// sprays medals over the box when you get a new medal
	public void NewMedal()
	{
		// spawn the particle at the next medal spot.
		Instantiate(medalParticle, medalSprite[Mathf.Clamp(completeRating+1, 0, 2)].transform.position - Vector3.forward, Quaternion.identity);
		if(completeRating+1 == 0)
			SoundManager.Play("GUI/Medal", false, Mathf.Pow(1.059f,00));
		if(completeRating+1 == 1)
			SoundManager.Play("GUI/Medal", false, Mathf.Pow(1.059f,04));
		if(completeRating+1 == 2)
			SoundManager.Play("GUI/Medal", false, Mathf.Pow(1.059f,07));
	}
	
	void SetColor()
	{
		if( difficulty < 0 || difficulty > 3 )
			difficulty = Random.Range( 0, 4 );
        
        Color destColor = GameObject.FindObjectOfType<ChallengeDisplay>().difficultyColors[difficulty];
        
        medalSprite[0].color = destColor;
        medalSprite[1].color = destColor;
        medalSprite[2].color = destColor;
		difficultyColor = destColor;
        
        if(complete)
			difficultyColor = Color.white;
		
		if(targetScene == string.Empty)
			difficultyColor *= 0.25f;
			
		difficultyColor.a = (completeRating >= 0) ? 0.1f : 1.0f;
		
		if(!unlocked)
			difficultyColor = new Color(0,0,0,0.6f);
		
		// if the box has one, set the box color to the desired color. (not all boxes have one.)
        if (gameObject.GetComponent<SpriteRenderer>() != null)
            gameObject.GetComponent<SpriteRenderer>().color = difficultyColor;
	}
	
}
