/*
 * Holds references to a character's hand, head, spine and chest objects and its name label.
 */
using UnityEngine;

namespace Mivalix.Controllers {
    public class BoneDefiner : MonoBehaviour {
        public GameObject RightHand;
        public GameObject LeftHand;
        public GameObject Head;
        public GameObject Spine;
        public GameObject Chest;

        public TextMesh PlayerName;
    }
}
