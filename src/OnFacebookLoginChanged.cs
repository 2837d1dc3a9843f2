using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Unity Event triggered when the login state changes
/// </summary>
public class OnFacebookLoginChanged : UnityEvent<bool> { }
