/*
 * Base class for weather objects that a manager takes from a pool. Init stores the manager and an
 * optional completion callback, which subclasses invoke to hand themselves back. The save hooks
 * return null and do nothing unless overridden.
 */
using System;
using UnityEngine;

public class BaseWeatherObject : MonoBehaviour
{
    [field: SerializeField] public WeatherData WeatherData { get; private set; }
    
    protected WeatherManager _weatherManager;
    protected Action<BaseWeatherObject> _onCompleteCallback;

    public virtual void Init(WeatherManager weatherManager, Vector2 targetPosition, Action<BaseWeatherObject> OnCompleteCallback = null)
    {
        _weatherManager = weatherManager;
        _onCompleteCallback = OnCompleteCallback;
    }

    public virtual WeatherSaveSchema.ActiveWeatherObject ToSaveSchema() => null;

    public virtual void ApplySave(WeatherSaveSchema.ActiveWeatherObject schema)
    {
        
    }
}
