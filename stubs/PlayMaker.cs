// Stand-in for PlayMaker (HutongGames.PlayMaker, PlayMakerFSM, PlayMakerUtils), which no registry
// serves. FSM graphs are scene content and are not written: an FSM logs and keeps each event it
// gets, and runs what the scene set for that event.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace HutongGames.PlayMaker {
    public class FsmEventData {
    }
}

public class PlayMakerFSM : MonoBehaviour {
    public string FsmName;
    public readonly List<string> events = new List<string>();
    public readonly Dictionary<string, Action> actions = new Dictionary<string, Action>();

    public void SendEvent(string _eventName) {
        events.Add(_eventName);
        Host.Print($"fsm {name}/{FsmName} {_eventName}");
        if (actions.TryGetValue(_eventName, out Action action)) action();
    }
}

public static class PlayMakerUtils {
    public static void SendEventToGameObjectFsmByName(PlayMakerFSM _fromFsm, GameObject _target, string _fsmName, string _eventName, HutongGames.PlayMaker.FsmEventData _eventData) {
        foreach (PlayMakerFSM fsm in _target.GetComponents<PlayMakerFSM>()) {
            if (fsm.FsmName == _fsmName) fsm.SendEvent(_eventName);
        }
    }
}
