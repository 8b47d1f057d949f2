/*
 * Scratch behaviour for checking timing and input. Lifecycle methods and tween callbacks log
 * Time.realtimeSinceStartup, a double-tap recognizer logs what was tapped, and trigger and
 * collision events log the other object's name.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using Weltavex;
using UnityEngine.EventSystems;
using System;
using System.Collections.Generic;
using I2.Loc;

namespace Weltavex
{
    public class Test1 : MonoBehaviour
    {
        #region Public Property

        public int frame;
        public Tweener tweener;
        public CanvasGroup cg;
        public static Test1 Instance;

        #endregion
        #region Private Property

        private List<string> _list = new List<string>();
        private bool _flag;

        #endregion
        #region Static Property

        public static Action TestAction;

        #endregion
        #region Private Method

        public void ClickStart()
        {
        }

        private void Init()
        {
            // The sequence moves cg's first child to local x 100 over 2 s, waits 3 s, then moves
            // it back to 0 over 1 s. So the logged T(0) and T(1) should come about 2 s and 6 s
            // after the sequence starts.
            Sequence seq = DOTween.Sequence();
            seq.Append(cg.transform.GetChild(0).GetComponent<RectTransform>().DOLocalMoveX(100, 2).OnComplete(() =>
            {
                T(0);
            }));
            seq.AppendInterval(3);
            seq.Append(cg.transform.GetChild(0).GetComponent<RectTransform>().DOLocalMoveX(0, 1).OnComplete(() =>
            {
                T(1);
            })).Play();

            // Passing T here binds the WDragData overload, which does nothing.
            WDragRecognizer<WDragData> drag = WDragRecognizer<WDragData>.Register(T, 1, false);
        }

        private void T(WDragData d)
        {

        }

        private void Rotate()
        {
        }

        private void T(int i)
        {
            Debug.Log(i + ";" + Time.realtimeSinceStartup);
        }

        private void DoubleTapUpCB(WTapUpData data)
        {
            // Looks at the hit stored for input 0 and logs the collider's name only when something
            // was hit.
            if (data.inputDataDic[0].hit.collider != null) Debug.Log("DoubleTap" + data.inputDataDic[0].hit.collider.name);
        }

        private void Awake()
        {
            Debug.Log("Awake" + Time.realtimeSinceStartup);
        }

        private void OnEnable()
        {
        }

        private void Start()
        {
            Debug.Log("Start" + Time.realtimeSinceStartup);
            // Registers DoubleTapUpCB with tapCount 2, so the callback is for double taps;
            // lifeTime 0 and minDuration 1 are passed by name.
            WTapUpRecognizer<WTapUpData>.Register(DoubleTapUpCB, lifeTime: 0, minDuration: 1, tapCount: 2);
        }

        private void Update()
        {
        }

        private void OnDisable()
        {
        }

        public class TestClass:IComparable<TestClass>
        {
            public int testI;
            public float testF;

            public TestClass(int testI, float testF)
            {
                this.testI = testI;
                this.testF = testF;
            }

            public int CompareTo(TestClass other)
            {
                // Orders by testI ascending through subtraction; testF plays no part in the order.
                return testI - other.testI;
            }
        }

        private void OnTriggerEnter(Collider collider)
        {
            Debug.Log(collider.gameObject.name);
        }

        private void OnCollisionEnter(Collision collision)
        {
            Debug.Log(collision.gameObject.name);
        }

        #endregion
    }
}
