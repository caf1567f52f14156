// Stand-in for Photon PUN 1.51's Photon.MonoBehaviour and PhotonView: view ID, owner, isMine, and RPCs run on every
// script of the view's GameObject that has an [RPC] method of that name and argument types (PUN's dispatch).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine;

namespace Photon
{
	public class MonoBehaviour : UnityEngine.MonoBehaviour
	{
		public PhotonView photonView { get { return PhotonView.Get(this); } }
	}
}

public class PhotonView : Photon.MonoBehaviour
{
	// Scene views carry an ID below 1000 (set like an inspector value); PhotonNetwork.Instantiate gives actor * 1000 + n.
	[SerializeField]
	internal int viewIdField;
	public int ownerId;

	public int viewID
	{
		get { return viewIdField; }
		set { viewIdField = value; ownerId = value / PhotonNetwork.MAX_VIEW_IDS; }
	}

	public bool isOwnerActive
	{
		get { return ownerId != 0 && PhotonNetwork.room != null && PhotonNetwork.room.Player(ownerId) != null; }
	}

	public bool isMine
	{
		get { return ownerId == PhotonNetwork.player.ID || (!isOwnerActive && PhotonNetwork.isMasterClient); }
	}

	public static PhotonView Get(Component component) { return component.GetComponent<PhotonView>(); }
	public static PhotonView Get(GameObject gameObj) { return gameObj.GetComponent<PhotonView>(); }

	public void TransferOwnership(int newOwnerId) { ownerId = newOwnerId; }

	public void RPC(string methodName, PhotonTargets target, params object[] parameters)
	{
		PhotonNetwork.SendRpc(this, methodName, target, parameters ?? new object[0]);
	}

	public override string ToString() { return "View (0)" + viewIdField + " on " + (gameObject != null ? gameObject.name : "null"); }

	static readonly Dictionary<Type, List<MethodInfo>> rpcMethods = new Dictionary<Type, List<MethodInfo>>();

	// Every method marked [RPC] on the type, public or not, declared there or inherited (an override once).
	static List<MethodInfo> RpcMethods(Type type)
	{
		List<MethodInfo> found;
		if (rpcMethods.TryGetValue(type, out found))
			return found;
		found = new List<MethodInfo>();
		HashSet<MethodInfo> seen = new HashSet<MethodInfo>();
		for (Type t = type; t != null && t != typeof(UnityEngine.MonoBehaviour); t = t.BaseType)
			foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				if (Attribute.IsDefined(m, typeof(RPC), true) && seen.Add(m.GetBaseDefinition()))
					found.Add(m);
		rpcMethods[type] = found;
		return found;
	}

	// PUN's argument check: as many arguments as parameters (or one more parameter taking PhotonMessageInfo), each
	// non-null argument of exactly the parameter's type.
	static object[] Arguments(ParameterInfo[] parameters, object[] args, PhotonMessageInfo info)
	{
		int n = args.Length;
		bool withInfo = parameters.Length == n + 1 && parameters[n].ParameterType == typeof(PhotonMessageInfo);
		if (parameters.Length != n && !withInfo)
			return null;
		for (int i = 0; i < n; i++)
		{
			Type type = parameters[i].ParameterType;
			if (args[i] == null ? type.IsValueType : args[i].GetType() != type)
				return null;
		}
		if (!withInfo)
			return args;
		object[] call = new object[n + 1];
		args.CopyTo(call, 0);
		call[n] = info;
		return call;
	}

	internal void Execute(string methodName, object[] args, PhotonPlayer sender)
	{
		PhotonMessageInfo info = new PhotonMessageInfo(sender, PhotonNetwork.time, this);
		int receivers = 0;
		foreach (UnityEngine.MonoBehaviour behaviour in GetComponents<UnityEngine.MonoBehaviour>())
			foreach (MethodInfo method in RpcMethods(behaviour.GetType()))
			{
				if (method.Name != methodName)
					continue;
				object[] call = Arguments(method.GetParameters(), args, info);
				if (call == null)
					continue;
				receivers++;
				object result = null;
				try
				{
					result = method.Invoke(behaviour, call);
				}
				catch (TargetInvocationException e)
				{
					ExceptionDispatchInfo.Capture(e.InnerException).Throw();
				}
				if (result is IEnumerator)
					behaviour.StartCoroutine((IEnumerator)result);
			}
		if (receivers == 0)
			Debug.Log("PhotonView with ID " + viewIdField + " has no method \"" + methodName + "\" marked with the [RPC](C#) or @RPC(JS) property that takes " + args.Length + " argument(s)");
	}
}
