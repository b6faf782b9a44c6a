/*
 * Shows hit events as a stack of records in fixed slots, one animation at a time. AddEvent only
 * queues an event. A looping 0.3 second poll calls CheckQueue whenever no tween is active. Each
 * record starts a StayDuration timer that raises removeQueue. CheckQueue then either shows the
 * next queued event or spends one removal to fade out the top record and move the rest up a slot.
 * A slot is empty when its entry in records is null.
 */
using System.Collections.Generic;
using DG.Tweening;
using DeadlyRun.UI.Game.Hitlist.HitEvents;
using JetBrains.Annotations;
using UnityEngine;
using Newtonsoft.Json.Utilities;
using UnityEngine.UI;

namespace DeadlyRun.UI.Game.Hitlist
{
    public class HitList : MonoBehaviour
    {
        /// <summary>
        /// Set while an appear or shift tween runs and cleared in its OnComplete. While it is set,
        /// the poll does nothing, so animations never overlap.
        /// </summary>
        private Tween activeTween;
        private readonly Queue<HitEvent> addQueue = new Queue<HitEvent>();

        [SerializeField, EditorAssigned]
        private Transform fadeOutPosition;

        [SerializeField, EditorAssigned]
        [Range(0.1f, 1)]
        private float AnimationDuration = 0.5f;

        [SerializeField, EditorAssigned]
        [Range(0.1f, 10)]
        private float StayDuration = 2;

        [SerializeField, EditorAssigned]
        private List<Transform> positions;

        [SerializeField, EditorAssigned]
        private HitRecord recordPrefab;

        private HitRecord[] records;

        [SerializeField, EditorAssigned]
        private Transform recordsParent;

        /// <summary>
        /// The number of removals that are due. It can drop below zero when an overflow shift
        /// pushes out a record whose stay has not yet ended.
        /// </summary>
        private int removeQueue;

        private int FirstEmptyPlace => this.records.IndexOf(record => record == null);

        [UsedImplicitly]
        public void Start()
        {
            // One slot per position transform, all empty at the start.
            this.records = new HitRecord[this.positions.Count];

            // Polls every 0.3 seconds for as long as the loop runs (-1 means endless).
            DOVirtual.DelayedCall(0.3f, () =>
                {
                    if (this.activeTween == null)
                    {
                        this.CheckQueue();
                    }
                }
            ).SetLoops(-1);
        }

        private Tween RemoveTopRecord()
        {
            // Only fades and moves slot 0. ShiftAll's first ShiftRecord then overwrites slot 0
            // with the record from slot 1.
            var record = this.records[0];
            record.FadeOut(this.AnimationDuration);
            return record.transform.DOMove(this.fadeOutPosition.position, this.AnimationDuration);
        }

        /// <summary>
        /// Moves the record in the given slot into the slot above it and empties its old slot. The
        /// position must be at least 1. An empty slot just copies null upward.
        /// </summary>
        private void ShiftRecord(int position)
        {
            var upped = this.records[position];

            this.records[position - 1] = upped;
            this.records[position] = null;

            upped?.transform.DOMove(this.positions[position - 1].position, this.AnimationDuration);
        }

        private void AppearEvent(int position, HitEvent hitEvent)
        {
            // The record is stored in its slot before it is initialised, so FirstEmptyPlace
            // already treats the slot as taken.
            var hit = Instantiate(this.recordPrefab);
            this.records[position] = hit;

            hit.Init(hitEvent);
            hit.transform.position = this.positions[position].position;
            hit.transform.SetParent(this.recordsParent);
            hit.transform.localScale = Vector3.one;

            hit.FadeIn(this.AnimationDuration);
            // From() with SetRelative starts the record 200 local units to the right and slides it
            // into its slot. This tween becomes the active one.
            this.SetAsActiveTween(hit.transform.DOLocalMoveX(200, this.AnimationDuration).From().SetRelative(true));

            // Each record asks for one removal after StayDuration. An overflow shift uses up the
            // removal of the record it pushes out, even one not asked for yet (below zero).
            DOVirtual.DelayedCall(this.StayDuration, () => this.removeQueue++);
        }

        private void CheckQueue()
        {
            // New events take priority over removals. A burst of adds fills the list before any
            // record leaves.
            if (this.addQueue.Count > 0)
            {
                this.AnimateShow(this.addQueue.Dequeue());
                return;
            }

            if (this.removeQueue > 0)
            {
                --this.removeQueue;
                this.SetAsActiveTween(this.ShiftAll());
            }
        }

        private void SetAsActiveTween(Tween tween)
        {
            this.activeTween = tween.OnComplete(() => { this.activeTween = null; });
        }

        /// <summary>
        /// Returns only the fade-out move of the top record. The upward moves run alongside it for
        /// the same duration.
        /// </summary>
        private Tween ShiftAll()
        {
            var tween = this.RemoveTopRecord();

            for (int i = 1; i < this.records.Length; i++)
            {
                this.ShiftRecord(i);
            }

            return tween;
        }

        private void AnimateShow(HitEvent hitEvent)
        {
            // When the last slot is full, an immediate shift makes room. With 3 slots all full and
            // removeQueue at 0: the count drops to -1, the records in slots 1 and 2 move to 0 and
            // 1, and the new record appears in slot 2. Later, the pushed-out record's timer brings
            // the count back to 0.
            if (this.records[this.records.Length - 1] != null)
            {
                --this.removeQueue;
                this.ShiftAll();
            }

            this.AppearEvent(this.FirstEmptyPlace, hitEvent);
        }

        public void AddEvent(HitEvent hitEvent)
        {
            this.addQueue.Enqueue(hitEvent);
        }
    }
}
