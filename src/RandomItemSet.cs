/*
 * Marked serializable for Unity, with no fields or members declared.
 */
using System;

[Serializable]
public class RandomItemSet
{
}
