// Stand-in for UnityEngine.RectTransform: a Transform with anchors, pivot and size inside its parent's rect.
// localPosition stays the truth; anchoredPosition is read and written against the anchor point in the parent rect,
// rect is worked out from sizeDelta and the parent's size, and a change of shape keeps the children's
// anchoredPosition as Unity does.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class RectTransform : Transform
    {
        public enum Axis
        {
            Horizontal = 0,
            Vertical = 1
        }

        private Vector2 anchorMinValue = new Vector2(0.5f, 0.5f);
        private Vector2 anchorMaxValue = new Vector2(0.5f, 0.5f);
        private Vector2 sizeDeltaValue = new Vector2(100f, 100f);
        private Vector2 pivotValue = new Vector2(0.5f, 0.5f);

        public Vector2 anchorMin
        {
            get { return anchorMinValue; }
            set { Reshape(value, anchorMaxValue, sizeDeltaValue, pivotValue); }
        }

        public Vector2 anchorMax
        {
            get { return anchorMaxValue; }
            set { Reshape(anchorMinValue, value, sizeDeltaValue, pivotValue); }
        }

        public Vector2 sizeDelta
        {
            get { return sizeDeltaValue; }
            set { Reshape(anchorMinValue, anchorMaxValue, value, pivotValue); }
        }

        public Vector2 pivot
        {
            get { return pivotValue; }
            set { Reshape(anchorMinValue, anchorMaxValue, sizeDeltaValue, value); }
        }

        public Vector2 anchoredPosition
        {
            get { return (Vector2)localPosition - AnchorReference(); }
            set
            {
                Vector2 r = AnchorReference();
                localPosition = new Vector3(r.x + value.x, r.y + value.y, localPosition.z);
            }
        }

        public Rect rect
        {
            get
            {
                Vector2 size = Size;
                return new Rect(-pivotValue.x * size.x, -pivotValue.y * size.y, size.x, size.y);
            }
        }

        internal Vector2 Size
        {
            get { return Vector2.Scale(ParentSize, anchorMaxValue - anchorMinValue) + sizeDeltaValue; }
        }

        private Vector2 ParentSize
        {
            get { return parentTransform is RectTransform p ? p.Size : Vector2.zero; }
        }

        private Vector2 AnchorReference()
        {
            Rect pr = parentTransform is RectTransform p ? p.rect : default(Rect);
            Vector2 amin = pr.min + Vector2.Scale(pr.size, anchorMinValue);
            Vector2 amax = pr.min + Vector2.Scale(pr.size, anchorMaxValue);
            return amin + Vector2.Scale(amax - amin, pivotValue);
        }

        // Changes the shape keeping this rect's and every descendant's anchoredPosition.
        private void Reshape(Vector2 newAnchorMin, Vector2 newAnchorMax, Vector2 newSizeDelta, Vector2 newPivot)
        {
            if (newAnchorMin == anchorMinValue && newAnchorMax == anchorMaxValue && newSizeDelta == sizeDeltaValue && newPivot == pivotValue)
            {
                return;
            }
            List<KeyValuePair<RectTransform, Vector2>> kept = new List<KeyValuePair<RectTransform, Vector2>>();
            kept.Add(new KeyValuePair<RectTransform, Vector2>(this, anchoredPosition));
            CollectDescendants(this, kept);
            anchorMinValue = newAnchorMin;
            anchorMaxValue = newAnchorMax;
            sizeDeltaValue = newSizeDelta;
            pivotValue = newPivot;
            foreach (KeyValuePair<RectTransform, Vector2> pair in kept)
            {
                pair.Key.anchoredPosition = pair.Value;
            }
        }

        private static void CollectDescendants(Transform t, List<KeyValuePair<RectTransform, Vector2>> kept)
        {
            foreach (Transform child in t.children)
            {
                if (child is RectTransform rt)
                {
                    kept.Add(new KeyValuePair<RectTransform, Vector2>(rt, rt.anchoredPosition));
                    CollectDescendants(rt, kept);
                }
            }
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            int i = (int)axis;
            Vector2 delta = sizeDeltaValue;
            delta[i] = size - ParentSize[i] * (anchorMaxValue[i] - anchorMinValue[i]);
            sizeDelta = delta;
        }

        public void GetLocalCorners(Vector3[] fourCornersArray)
        {
            // A null array or one shorter than four throws here, where Unity logs an error and
            // returns without filling it.
            Rect r = rect;
            fourCornersArray[0] = new Vector3(r.xMin, r.yMin, 0f);
            fourCornersArray[1] = new Vector3(r.xMin, r.yMax, 0f);
            fourCornersArray[2] = new Vector3(r.xMax, r.yMax, 0f);
            fourCornersArray[3] = new Vector3(r.xMax, r.yMin, 0f);
        }

        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            GetLocalCorners(fourCornersArray);
            for (int i = 0; i < 4; i++)
            {
                fourCornersArray[i] = TransformPoint(fourCornersArray[i]);
            }
        }
    }
}
