/*
 * Logs each float passed to SS; the other methods are empty.
 */
using UnityEngine;

public class Scrolltest : MonoBehaviour {

    void Awake() {
    }

    void Start() {

    }

    void Update() {

    }

    public void SS(float value) {
        Debug.Log(value);
    }
}
