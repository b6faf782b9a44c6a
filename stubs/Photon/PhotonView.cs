// Stand-in for PUN classic's PhotonView: a network id with an owner, instantiation data, and RPCs run on the [PunRPC] methods of its GameObject.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine;

/// <summary>
/// Methods caches the [PunRPC] methods per type and name, walking base classes and keeping one per
/// override chain. Bind and Fit match the argument count and convert primitive and enum values. An
/// IEnumerator result is started as a coroutine. Unlike PUN, the PhotonMessageInfo always names
/// PhotonNetwork.player and PhotonNetwork.time as read when the call runs, not the sender and the
/// send time.
/// </summary>
public class PhotonView : Photon.MonoBehaviour
{
    private static readonly Dictionary<(Type, string), MethodInfo[]> rpcMethods = new Dictionary<(Type, string), MethodInfo[]>();

    // Scene views get an id of their own on Awake (1..999, owned by the room); PhotonNetwork.Instantiate gives owner * 1000 + n.
    public int viewID { get; set; }
    internal int ownerId;
    internal int instantiationId;

    public PhotonPlayer owner => PhotonNetwork.room?.players.FirstOrDefault(p => ownerId > 0 && p.ID == ownerId);
    public bool isMine => PhotonNetwork.IsMine(ownerId);

    public void RPC(string methodName, PhotonTargets target, params object[] parameters) => PhotonNetwork.Rpc(this, methodName, target, parameters);

    public void RPC(string methodName, PhotonPlayer targetPlayer, params object[] parameters) => PhotonNetwork.Rpc(this, methodName, targetPlayer, parameters);

    private void Awake() => PhotonNetwork.RegisterView(this);

    private void OnDestroy() => PhotonNetwork.UnregisterView(this);

    // Calls the [PunRPC] method of that name (any access, optional trailing PhotonMessageInfo) on each component of this GameObject.
    internal void Execute(string method, object[] args)
    {
        args ??= new object[0];
        var info = new PhotonMessageInfo(PhotonNetwork.player, PhotonNetwork.time, this);
        bool found = false;
        foreach (var component in gameObject.GetComponents<UnityEngine.MonoBehaviour>())
        {
            foreach (var m in Methods(component.GetType(), method))
            {
                var call = Bind(m, args, info);
                if (call == null) continue;
                found = true;
                object result;
                try { result = m.Invoke(component, call); }
                catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); throw; }
                if (result is IEnumerator routine) component.StartCoroutine(routine);
                break;
            }
        }
        if (!found)
            Debug.LogError($"PhotonView with ID {viewID} has no method \"{method}\" marked with the [PunRPC] attribute that takes {args.Length} argument(s).");
    }

    private static MethodInfo[] Methods(Type type, string name)
    {
        if (rpcMethods.TryGetValue((type, name), out var found)) return found;
        var list = new List<MethodInfo>();
        for (var t = type; t != null && t != typeof(UnityEngine.MonoBehaviour); t = t.BaseType)
            foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                if (m.Name == name && m.IsDefined(typeof(PunRPC), true) && !list.Any(x => x.GetBaseDefinition() == m.GetBaseDefinition()))
                    list.Add(m);
        return rpcMethods[(type, name)] = list.ToArray();
    }

    private static object[] Bind(MethodInfo m, object[] args, PhotonMessageInfo info)
    {
        var ps = m.GetParameters();
        int n = ps.Length;
        bool withInfo = n > 0 && ps[n - 1].ParameterType == typeof(PhotonMessageInfo);
        if (withInfo) n--;
        if (n != args.Length) return null;
        var call = new object[ps.Length];
        for (int i = 0; i < n; i++)
            if (!Fit(args[i], ps[i].ParameterType, out call[i])) return null;
        if (withInfo) call[n] = info;
        return call;
    }

    private static bool Fit(object arg, Type type, out object value)
    {
        value = arg;
        if (arg == null) return !type.IsValueType || Nullable.GetUnderlyingType(type) != null;
        if (type.IsInstanceOfType(arg)) return true;
        if (!(arg is IConvertible) || !(type.IsEnum || type.IsPrimitive)) return false;
        try { value = type.IsEnum ? Enum.ToObject(type, arg) : Convert.ChangeType(arg, type); return true; }
        catch (Exception) { return false; }
    }
}
