using UnityEngine;

//a point of interest for agents: agents within its radius stay around it, and it calls them when it is attacked
public class AIPOI : MonoBehaviour {

    public int radius = 30;
    public int priority;

    private float nextScanTime;
    private const float scanDelay = 2.0f;

    void Update() {
        if(Time.time < nextScanTime) {
            return;
        }
        nextScanTime = Time.time + scanDelay;

        LifeformAgent2[] agents = FindObjectsOfType<LifeformAgent2>();
        for(int i = 0; i < agents.Length; i++) {
            LifeformAgent2 a = agents[i];
            if(a.IsAlive() && (a.transform.position - transform.position).magnitude <= radius) {
                a.SetPOI(this);
            }
        }
    }

    public void DoPOINotify(GameObject cause) {
        LifeformAgent2[] agents = FindObjectsOfType<LifeformAgent2>();
        for(int i = 0; i < agents.Length; i++) {
            LifeformAgent2 a = agents[i];
            if(a.IsAlive() && a.GetCurrentPOI() == this && a.gameObject != cause) {
                a.NotifyPOIEvent(cause);
            }
        }
    }

}
