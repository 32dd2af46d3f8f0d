/*
 * Teams numbered from one: None one, Red two, Blue three, Gray four.
 */
using UnityEngine;

public enum Team : int {

    None = 1,
    Red,
    Blue,
    Gray

};
