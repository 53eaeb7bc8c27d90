// Stand-in for DOTween's shortcuts (DG.Tweening): Transform move/rotate/scale and the UI module's Image.DOFade.
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration) =>
            Vector(target, () => target.position, v => target.position = v, endValue, duration);

        public static Tweener DOMoveX(this Transform target, float endValue, float duration) =>
            Float(target, () => target.position.x, x => target.position = new Vector3(x, target.position.y, target.position.z), endValue, duration);

        public static Tweener DOMoveY(this Transform target, float endValue, float duration) =>
            Float(target, () => target.position.y, y => target.position = new Vector3(target.position.x, y, target.position.z), endValue, duration);

        /// <summary>
        /// Lerps the Euler angles component by component, so 350 to 10 degrees turns the long way,
        /// while DOTween's default RotateMode.Fast takes the shortest route.
        /// </summary>
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration) =>
            Vector(target, () => target.eulerAngles, v => target.eulerAngles = v, endValue, duration);

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration) =>
            Vector(target, () => target.localScale, v => target.localScale = v, endValue, duration);

        public static Tweener DOScale(this Transform target, float endValue, float duration) =>
            target.DOScale(new Vector3(endValue, endValue, endValue), duration);

        public static Tweener DOScaleY(this Transform target, float endValue, float duration) =>
            Float(target, () => target.localScale.y, y => target.localScale = new Vector3(target.localScale.x, y, target.localScale.z), endValue, duration);

        public static Tweener DOFade(this Image target, float endValue, float duration) =>
            Float(target, () => target.color.a, a => target.color = new Color(target.color.r, target.color.g, target.color.b, a), endValue, duration);

        /// <summary>
        /// Every shortcut here moves linearly, while DOTween's shortcuts use its default ease,
        /// OutQuad, unless SetEase is called.
        /// </summary>
        private static Tweener Vector(Object target, DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration) =>
            Tweener.Create(target, getter, setter, endValue, duration, (a, b, f) => a + (b - a) * f, (a, b) => a + b);

        private static Tweener Float(Object target, DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration) =>
            Tweener.Create(target, getter, setter, endValue, duration, (a, b, f) => a + (b - a) * f, (a, b) => a + b);
    }
}
