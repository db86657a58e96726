/*
 * Declares an empty class named ScreenRegions with no fields or methods.
 */
using UnityEngine;

public class ScreenRegions {

}
