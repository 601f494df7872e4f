/*
 * Declares AnimatorMethod, an attribute with no members or data of its own.
 */
using System;

public class AnimatorMethod : Attribute
{
}
