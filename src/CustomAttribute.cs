/*
 * Empty base for the marker attributes, usable on classes only.
 */
using System;

[AttributeUsage(AttributeTargets.Class)]
public class CustomAttribute : Attribute
{
}
