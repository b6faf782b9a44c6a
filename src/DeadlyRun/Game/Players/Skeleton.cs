/*
 * Builds a character from bones and dresses it by reparenting BoneAttachment objects onto the
 * bones' joints. Each bone is a SkeletonJoint that is looked up by its numeric id. Attaching an
 * item splits it into every BoneAttachment it contains and places each piece on its own bone,
 * hiding that bone's skin when the piece covers it. Removing clothes brings the skin back and
 * destroys the pieces. Skin tint and head sprites are set directly on editor-assigned renderers,
 * and the head can be cloned for display on the UI layers.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using DeadlyRun.Configs;
using DeadlyRun.Game.Items.PlayerItems;
using DeadlyRun.Tools;
using JetBrains.Annotations;
using UnityEngine;
using Action = System.Action;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

#endregion

namespace DeadlyRun.Game.Players
{
    public class Skeleton : MonoBehaviour
    {
        public Transform HeadTransform  => headJoint.transform;

        public GameObject Head
        {
            // copy current head
            get
            {
                // Each read builds a new copy at the origin that keeps the joint's rotation, so
                // every call creates another object that the caller owns.
                var head = Instantiate(headJoint, Vector3.zero, headJoint.transform.rotation);

                // The root's own renderer is included here. Every sprite moves to the OverUI
                // sorting layer and the UI layer, so the copy draws with interface elements and
                // not in the world.
                var renderers = head.GetComponentsInChildren<SpriteRenderer>();
                foreach (var rendererComponent in renderers)
                {
                    rendererComponent.sortingLayerID = SortingLayer.NameToID("OverUI");
                    rendererComponent.gameObject.layer = LayerMask.NameToLayer("UI");
                }

                return head;
            }
        }

        public void UpdateHead(Sprite head, Sprite jaw)
        {
            this.head.sprite = head;
            this.jaw.sprite = jaw;
        }

        public void UpdateSkinColor(Color color)
        {
            // Tints every renderer in the editor-assigned skin list with the same colour.
            foreach (SpriteRenderer skinRenderer in skin)
            {
                skinRenderer.color = color;
            }
        }
        
        public void RemoveAllClothes()
        {
            // Goes through the five clothing types one at a time, and each pass restores the skin
            // under covering pieces before destroying them.
            RemoveClothFromSkeleton(ClothType.Hat);
            RemoveClothFromSkeleton(ClothType.Shoes);
            RemoveClothFromSkeleton(ClothType.Top);
            RemoveClothFromSkeleton(ClothType.Gloves);
            RemoveClothFromSkeleton(ClothType.Pants);
        }

        private SkeletonJoint GetBoneForId(int id)
        {
            // Returns null when no bone has this id.
            return bones.FirstOrDefault(bone => bone.Id == id)?.Joint;
        }

        public Bone GetBone(GameObject obj)
        {
            // Matches by the joint's GameObject and returns null when obj is not one of this
            // skeleton's joints.
            return bones.FirstOrDefault(bone => bone.Joint.gameObject == obj);
        }


        #region Bones

        public void AttachToSkeleton(BoneAttachment item)
        {
            if (item == null) return;


            // GetComponentsInChildren includes the item itself, so an item with nested pieces is
            // split up and each piece goes to the bone named by its own boneId.
            var attachments = item.GetComponentsInChildren<BoneAttachment>();

            foreach (var attachment in attachments)
            {
                attachment.GetComponent<SpriteRenderer>().sortingLayerID = SortingLayer.NameToID("Zombie");
              
                AttachSingleItem(attachment);
            }
        }

        public void RemoveClothFromSkeleton(ClothType clothType)
        {
            // The search covers the whole skeleton, so every piece of this type on any bone is
            // removed.
            var allClothes = transform.GetComponentsInChildren<Cloth>();

            foreach (var attachment in allClothes.Where(cloth => cloth.data.clothType == clothType))
            {
                if (attachment.HidesSkin)
                {
                    
                    // The covered skin is put back on the piece's bone before the piece is
                    // destroyed.
                    GetBoneForId(attachment.boneId).RestoreSkin();
                }
                
                Destroy(attachment.gameObject);
            }
        }

        private void AttachSingleItem(BoneAttachment attachment)
        {
            var bone = GetBoneForId(attachment.boneId);

            if (attachment.HidesSkin)
                bone.HideSkin();

            // After reparenting, the local position, scale and rotation are replaced by the
            // attachment's stored offset, scale and rotation. This makes placement relative to the
            // bone independent of where the item was before.
            var trans = attachment.transform;
            trans.localScale = Vector3.one;
            trans.SetParent(bone.transform);
            trans.localPosition = attachment.offset;
            trans.localScale = attachment.scale;
            trans.localRotation = attachment.rotation;
        }

        /// <summary>
        /// Lazily yields distinct bones in random order. count must not exceed the number of bones,
        /// or indexing ids throws once enumeration passes the end. Example: with 5 bones and count
        /// 2, two of the five joints come back, never the same one twice.
        /// </summary>
        public IEnumerable<Transform> GetRandomBoneTransforms(int count)
        {
            var ids = Enumerable.Range(0, bones.Length).ToList();
            ids.Shuffle();

            for (var i = 0; i < count; i++)
            {
                yield return bones[ids[i]].Joint.transform;
            }
        }

        #endregion

        #region Inspector

        [SerializeField] [UsedImplicitly]
        private Bone[] bones;
    
        [UsedImplicitly] [EditorAssigned] [SerializeField]
        private SpriteRenderer head;

        [SerializeField] [EditorAssigned] [UsedImplicitly]
        private SpriteRenderer jaw;

        [SerializeField] [EditorAssigned] [UsedImplicitly]
        private List<SpriteRenderer> skin;

        #endregion
        
        [SerializeField] [EditorAssigned]
        private GameObject headJoint;
        
    }

    [Serializable]
    public class Bone
    {
        /// <summary>
        /// Matched against the boneId of attachments and clothes when they are attached or removed.
        /// </summary>
        [EditorAssigned]
        public int Id;

        [EditorAssigned]
        public int Order;

        [EditorAssigned]
        public SkeletonJoint Joint;

    }
}
