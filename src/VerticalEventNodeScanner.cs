/*
 * A concrete node scanner with no members that inherits only the empty abstract base.
 */
using UnityEngine;

public class VerticalEventNodeScanner : AbstractNodeScanner
{
}
