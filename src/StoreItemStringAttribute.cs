/*
 * Marker attribute with no data for string fields holding store item ids.
 */
using UnityEngine;

public class StoreItemStringAttribute : PropertyAttribute { }
