/*
 * Owns the platform SDK services. Init creates and initializes the Steamworks service, Update
 * forwards Unity's frame tick to each service, and OnDestroy disposes them.
 */
using System.Collections.Generic;
using System.Linq;
using CALLENEX.Services;
using UnityEngine;

public class SDKManager : MonoBehaviour, IMPTService {
    private readonly List<ISDKService> _sdkList = new List<ISDKService>();

    public SDKManager Init() {
        SteamworksService steamworks = new SteamworksService();
        steamworks.Init();
        _sdkList.Add(steamworks);
        
        return this;
    }
    
    private void OnDestroy() {
        foreach (var sdkService in _sdkList) {
            sdkService.Dispose();
        }
    }

    private void Update() {
        if (_sdkList.Count == 0) {
            return;
        }
        
        foreach (var sdkService in _sdkList) {
            sdkService.UnityUpdate();
        }
    }
    
    public List<IAchievementsService> GetAchievementsSDKList() {
        // Narrows the registered services to those that implement achievements.
        return _sdkList.OfType<IAchievementsService>().Where(s => s != null).ToList();
    }
}
