/*
 * Empty marker component that EndscreenMedal looks up to find its follow target.
 */
using UnityEngine;

public class MedalFollow : MonoBehaviour {

}
