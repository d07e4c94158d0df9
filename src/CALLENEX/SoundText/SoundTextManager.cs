/*
 * Keeps looping sound words over working constructions in the current location. A construction
 * that starts working with Normal status is added to the active list and gets a word. When that
 * word's sequence completes, the item goes back to its pool, and a new word plays if the
 * construction is still listed. So each listed construction has one word cycling at a time.
 * Stopping, or being in another location, only removes the construction from the list, and the
 * current word finishes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Pool;

namespace CALLENEX.SoundText
{
    public class SoundTextManager : MonoBehaviour, IMPTService
    {
        [SerializeField] private SoundTextItem _soundTextProto;
        /// <summary>
        /// Constructions that should keep getting words. Being on this list is what
        /// FinalizeConstructionSequence checks before it replays.
        /// </summary>
        private readonly List<BaseConstruction> _activeSoundTexts = new List<BaseConstruction>();
        /// <summary>
        /// One pool per animation asset, because each item is bound to one asset through
        /// AnimationCommand and is released to that asset's pool.
        /// </summary>
        private readonly Dictionary<BaseSoundTextAnimation, IObjectPool<SoundTextItem>> _pool = new Dictionary<BaseSoundTextAnimation, IObjectPool<SoundTextItem>>();

        public void Init()
        {
            // Nothing is shown until Init subscribes; Dispose removes this handler again.
            DataManager.GraphData.OnConstructionProductionStatusChangeForSoundTexts += OnConstructionProductionStatusChangeForSoundTexts;
        }

        private void OnDestroy()
        {
            Dispose();
        }

        public void Dispose()
        {
            DataManager.GraphData.OnConstructionProductionStatusChangeForSoundTexts -= OnConstructionProductionStatusChangeForSoundTexts;
            _activeSoundTexts.Clear();

            foreach (var pool in _pool)
            {
                // Only items waiting in the pools are affected; words still playing are not held
                // by any pool.
                pool.Value.Clear();
            }
            _pool.Clear();
        }

        private void OnConstructionProductionStatusChangeForSoundTexts(BaseConstruction construction, ProductionStatusType status)
        {
            // Constructions outside the current location never get words, and they lose any
            // pending replay.
            if (construction.Location != DataManager.GraphData.CurrentLocation)
            {
                if (_activeSoundTexts.Contains(construction))
                {
                    _activeSoundTexts.Remove(construction);
                }
                
                return;
            }
            
            bool isActive = _activeSoundTexts.Contains(construction);
            // Both the node state and the reported status must agree. Work with any status other
            // than Normal counts as stopped.
            bool isWorking = construction.BaseNode.NodeState.State == NodeGeneratorStateType.Work && status == ProductionStatusType.Normal;
            // Acting only on changes keeps a repeated working event from starting a second loop
            // for the same construction.
            if (isWorking && !isActive)
            {
                _activeSoundTexts.Add(construction);
                Play(construction);
            }
            else if (isActive && !isWorking)
            {
                // No item is stopped here. Removal only prevents the replay when the current word
                // completes.
                _activeSoundTexts.Remove(construction);
            }
        }

        private void Play(BaseConstruction construction)
        {
            SoundTextItem item = PlayInternal(construction);
            if (item == null)
            {
                return;
            }

            BaseResourceZonesConstruction zoneConstruction = construction as BaseResourceZonesConstruction;
            // Zone constructions that have a current resource tile show the word at that tile. All
            // others get a random spot around the node rect.
            Vector3 startPos= zoneConstruction != null && zoneConstruction.CurrentResourceTile != null? zoneConstruction.WorldTargetTilePos: GetSpawnPosition(construction);
            item.transform.position = startPos;
        }

        #region Pool

        private SoundTextItem CreatePooledItem()
        {
            return Instantiate(_soundTextProto, transform);
        }

        private void OnTakeFromPool(SoundTextItem item)
        {
            item.gameObject.SetActive(true);
        }

        private void OnReturnedToPool(SoundTextItem item)
        {
            item.DisposeItem();
            item.gameObject.SetActive(false);
        }

        #endregion
        
        private SoundTextItem PlayInternal(BaseConstruction baseConstruction)
        {
            BaseSoundTextAnimation soundTextAnimation = baseConstruction.Config.SoundTextAnimation;
            if (soundTextAnimation == null)
            {
                return null;
            }

            if (!_pool.ContainsKey(soundTextAnimation))
            {
                // A Unity ObjectPool with the collection check on, initial capacity 10, a limit of
                // 10000 kept items and no destroy action.
                _pool.Add(soundTextAnimation, new ObjectPool<SoundTextItem>(CreatePooledItem, OnTakeFromPool, OnReturnedToPool, null, true,  10, 10000));
            }
                
            SoundTextItem soundTextItem = _pool[soundTextAnimation].Get();
            // FinalizeConstructionSequence is the completion callback that closes the loop.
            soundTextItem.Init(soundTextAnimation, baseConstruction, FinalizeConstructionSequence);
            
            return soundTextItem;
        }

        private Vector2 GetSpawnPosition(BaseConstruction baseConstruction)
        {
            Vector2 position = Vector2.zero;
            // Picks one of four sides: 0 is above the rect, 1 right, 2 below and 3 left. The spot
            // lies within one unit beyond that edge, pushed 0.5 further out, and along the edge it
            // can reach one unit past each corner.
            int     variant  = Random.Range(0, 4);
            Rect    nodeRect = baseConstruction.BaseNode.NodeRect;
            
            switch (variant)
            {
                case 0: 
                    position.x = Random.Range(nodeRect.xMin-1, nodeRect.xMax+1);
                    position.y = Random.Range(nodeRect.yMax, nodeRect.yMax + 1);
                    position.y += 0.5f;
                    break;

                case 1: 
                    position.x = Random.Range(nodeRect.xMax, nodeRect.xMax + 1);
                    position.y = Random.Range(nodeRect.yMin-1, nodeRect.yMax+1);
                    position.x += 0.5f;
                    break;
                
                case 2: 
                    position.x = Random.Range(nodeRect.xMin-1, nodeRect.xMax+1);
                    position.y = Random.Range(nodeRect.yMin, nodeRect.yMin -1);
                    position.y -= 0.5f;
                    break;
                
                case 3:
                    position.x = Random.Range(nodeRect.xMin, nodeRect.xMin-1);
                    position.y = Random.Range(nodeRect.yMin-1, nodeRect.yMax+1);
                    position.x -= 0.5f;
                    break;
            }
            return position;

        }
        
        private void FinalizeConstructionSequence(SoundTextItem soundTextItem)
        {
            // The item is released first, so the Play call below can get this same item back from
            // the pool.
            _pool[soundTextItem.AnimationCommand].Release(soundTextItem);
            if (_activeSoundTexts.Contains(soundTextItem.Construction))
            {
                Play(soundTextItem.Construction);
            }
        }

    }
}
