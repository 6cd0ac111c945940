// Internet Reachability Verifier stand-in (plain stand-in, no network check): the status is what the scene sets.

using UnityEngine;

public class InternetReachabilityVerifier : MonoBehaviour {
    public enum Status {
        Offline,
        NetVerified
    }

    public Status status = Status.NetVerified;
}
