/*
 * Instantiates a named effect object and tracks a state flag. ChangeStateTrue sets the flag and,
 * for type "HpRecover", destroys the child named "mask". OnDestroy sets lockState for that type,
 * so later OnDestroy calls return early.
 */
using UnityEngine;

public class PublicEffectObjEventCtl : MonoBehaviour {

    public string type;

    public bool state;

    bool lockState = false;

    void Start() {

    }

    void Update() {

    }

    void OnDestroy() {
        if (lockState) {
            return;
        }
        if (type == "HpRecover") {
            lockState = true;
        }
    }

    public static PublicEffectObjEventCtl Create(string objName) {
        PublicEffectObjEventCtl obj = Game.Instantiate<PublicEffectObjEventCtl>(Game.EObj(objName));
        obj.name = objName;
        return obj;
    }

    void ChangeStateTrue() {
        state = true;
        if (type == "HpRecover") {
            // transform.Find returns null when no child is named "mask", and the .gameObject
            // access then throws.
            Destroy(transform.Find("mask").gameObject);
        }
    }
}
