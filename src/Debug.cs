using System;

using UnityEngine;

/// <summary>
/// Provides static members for debugging.
/// </summary>
public static class Debug
{
    public static bool isDebugBuild
    {
        get { return UnityEngine.Debug.isDebugBuild; }
    }

    /// <summary>
    /// Logs a message to the Unity console.
    /// </summary>
    /// <param name="message">String or object to be converted to string representation for display.</param>
    public static void Log(object message)
    {
#if UNITY_EDITOR
        UnityEngine.Debug.Log(message);
#endif
    }

    /// <summary>
    /// Logs a message to the Unity console.
    /// </summary>
    /// <param name="message">String or object to be converted to string representation for display.</param>
    /// <param name="context">Object to which the message applies.</param>
    public static void Log(object message, UnityEngine.Object context)
    {
#if UNITY_EDITOR
        UnityEngine.Debug.Log(message, context);
#endif
    }

    /// <summary>
    /// A variant of Debug::Log that logs an error message to the console.
    /// </summary>
    /// <param name="message">String or object to be converted to string representation for display.</param>
    public static void LogError(object message)
    {
#if UNITY_EDITOR
        UnityEngine.Debug.LogError(message);
#endif
    }

    /// <summary>
    /// A variant of Debug::Log that logs an error message to the console.
    /// </summary>
    /// <param name="message">String or object to be converted to string representation for display.</param>
    /// <param name="context">Object to which the message applies.</param>
    public static void LogError(object message, UnityEngine.Object context)
    {
#if UNITY_EDITOR
        UnityEngine.Debug.LogError(message, context);
#endif
    }

    /// <summary>
    /// A variant of Debug::Log that logs a warning message to the console.
    /// </summary>
    /// <param name="message">String or object to be converted to string representation for display.</param>
    public static void LogWarning(object message)
    {
#if UNITY_EDITOR
        UnityEngine.Debug.LogWarning(message);
#endif
    }

    /// <summary>
    /// A variant of Debug::Log that logs a warning message to the console.
    /// </summary>
    /// <param name="message">String or object to be converted to string representation for display.</param>
    /// <param name="context">Object to which the message applies.</param>
    public static void LogWarning(object message, UnityEngine.Object context)
    {
#if UNITY_EDITOR
        UnityEngine.Debug.LogWarning(message, context);
#endif
    }

    /// <summary>
    /// Draws a line between specified start and end points.
    /// </summary>
    /// <param name="start">Point in world space where the line should start.</param>
    /// <param name="end">Point in world space where the line should end.</param>
    /// <param name="color">Color of the line.</param>
    /// <param name="duration">How long the line should be visible for.</param>
    /// <param name="depthTest">Should the line be obscured by objects closer to the camera?</param>
    public static void DrawLine(Vector3 start, Vector3 end, Color color = default(Color), float duration = 0.0f, bool depthTest = true)
    {
#if UNITY_EDITOR
        UnityEngine.Debug.DrawLine(start, end, color, duration, depthTest);
#endif
    }

    /// <summary>
    /// Draws a line starting at start and going in the direction of dir with length equal to the magnitude of dir.
    /// </summary>
    /// <param name="start">Point in world space where the ray should start.</param>
    /// <param name="dir">Direction of the ray.</param>
    /// <param name="color">Color of the drawn line.</param>
    /// <param name="duration">How long the line will be visible for.</param>
    /// <param name="depthTest">Should the line be obscured by other objects closer to the camera?</param>
    public static void DrawRay(Vector3 start, Vector3 dir, Color color = default(Color), float duration = 0.0f, bool depthTest = true)
    {
#if UNITY_EDITOR
        UnityEngine.Debug.DrawRay(start, dir, color, duration, depthTest);
#endif
    }

    /// <summary>
    /// Asserts that the condition is true.
    /// </summary>
    /// <param name="condition">Condition you wish to check.</param>
    public static void Assert(bool condition)
    {
#if UNITY_ASSERTIONS
        UnityEngine.Assertions.Assert.IsTrue(condition);
#endif
    }

    public static void Break()
    {
    }
}
