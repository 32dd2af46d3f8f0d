/*
 * Two team colors, Blue zero and Red one, in the reverse of Team's order, so their numbers do not
 * map directly.
 */
using UnityEngine;

public enum TeamColor {

    Blue,
    Red
}
