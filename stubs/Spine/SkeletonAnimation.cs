// Stand-in for spine-unity 2.x's SkeletonAnimation and spine-csharp's Skeleton, SkeletonData and Animation:
// state only (skeleton colour, current animation, loop, timeScale); nothing is animated or drawn.
using System;
using System.Collections.Generic;
using UnityEngine;

public class SkeletonAnimation : MonoBehaviour
{
	public bool loop;
	public float timeScale = 1;
	[SerializeField]
	string animationName;
	[SerializeField]
	bool animationLoopValue;
	[NonSerialized]
	Spine.Skeleton skeletonValue;

	// Never null; a copy made by Instantiate gets its own, in the setup pose (white), as spine-unity builds it anew.
	public Spine.Skeleton skeleton
	{
		get
		{
			if (skeletonValue == null)
				skeletonValue = new Spine.Skeleton();
			return skeletonValue;
		}
	}

	// Setting the playing animation again does nothing; null or "" clears the track. Unknown names do not throw.
	public string AnimationName
	{
		get { return animationName; }
		set
		{
			if (animationName == value)
				return;
			animationName = string.IsNullOrEmpty(value) ? null : value;
			animationLoopValue = loop;
		}
	}

	// The loop flag the current animation was started with.
	public bool animationLoop { get { return animationLoopValue; } }
}

namespace Spine
{
	public class Skeleton
	{
		public float R = 1, G = 1, B = 1, A = 1;
		readonly SkeletonData data = new SkeletonData();

		public SkeletonData Data { get { return data; } }
	}

	public class SkeletonData
	{
		// The animations the skeleton has; null (no skeleton asset here) means it has any animation asked for.
		public List<string> animationNames;

		public Animation FindAnimation(string animationName)
		{
			if (animationName == null || (animationNames != null && !animationNames.Contains(animationName)))
				return null;
			return new Animation(animationName);
		}
	}

	public class Animation
	{
		public readonly string Name;

		public Animation(string name) { Name = name; }
	}
}
