/*
 * Declares an id, and an Init call that receives layout values and hands back a rotate delegate.
 */
using System;
using UnityEngine;

namespace UI.AppMenu.Carousel
{
    public interface IRotatorElement
    {
        string id { get; }
        void Init(int index, float radius, float localAngle, Action<int> switchIndex, out Action<float> rotateMethod);
    }
}
