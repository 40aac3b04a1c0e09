/*
 * Moves a transform from a start point to an end point along a Bezier curve with randomly placed
 * inner control points. A DOTween tween drives a 0..1 parameter, and each update evaluates the
 * curve by repeated linear interpolation. The tween runs on its own, so RandomBezier returns the
 * random points immediately.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;

public static class BezierHelper
{
    /// <summary>
    /// 随机贝塞尔曲线
    /// </summary>
    /// <param name="target">目标</param>
    /// <param name="pointStart">起始点</param>
    /// <param name="pointEnd">结束点</param>
    /// <param name="time">完成整条曲线时间</param>
    /// <param name="randomCount">贝塞尔曲线阶级</param>
    /// <param name="easeType">动画类型</param>
    /// <param name="onComplete">回调</param>
    /// <param name="rangeFactor">随机范围</param>
    public static List<Vector3> RandomBezier(Transform target, Vector3 pointStart, Vector3 pointEnd, float time = 1, int randomCount = 2, Ease easeType = Ease.InOutQuart, System.Action onComplete = null, float rangeFactor = 300f)
    {
        List<Vector3> targetPosList = new List<Vector3>() { pointStart };
        List<Vector3> randomPosList = new List<Vector3>();
        Vector3 diffPoint = pointEnd - pointStart;
        // The axis with the larger travel stays on the straight line and the other axis is
        // randomized; z is always randomized. For example, start (0,0,0), end (900,100,0) and
        // randomCount 2 put control points at x 300 and 600, with y within ±300 of 33.3 and 66.7.
        bool xFactor = Mathf.Abs(diffPoint.x) > Mathf.Abs(diffPoint.y);
        // With randomCount 0 only the start and end remain, so the path is a straight line.
        Vector3 diffPointDevide = diffPoint / (randomCount + 1);

        for (int i = 1; i < randomCount + 1; i++)
        {
            var tempPos = pointStart + i * diffPointDevide;
            float x = xFactor ? tempPos.x : Random.Range(tempPos.x - rangeFactor, tempPos.x + rangeFactor);
            float y = !xFactor ? tempPos.y : Random.Range(tempPos.y - rangeFactor, tempPos.y + rangeFactor);
            float z = Random.Range(tempPos.z - rangeFactor, tempPos.z + rangeFactor);
            Debug.Log(string.Format("({0},{1},{2})", x, y, z));
            targetPosList.Add(new Vector3(x, y, z));

            randomPosList.Add(new Vector3(x, y, z));
        }

        targetPosList.Add(pointEnd);

        float t = 0;
        // The tween animates the local t, not the transform; onUpdate reads t to set the world
        // position.
        var tween = DOTween.To(() => { return t; }, (value) => { t = value; }, 1, time).SetEase(easeType);
        tween.onUpdate = () => target.transform.position = GetBezierPoint(t, targetPosList);
        tween.onComplete = () => onComplete?.Invoke();

        return randomPosList;
    }

    /// <summary>
    /// 伯恩斯坦多项式
    /// </summary>
    public static Vector3 GetBezierPoint(float t, List<Vector3> p)
    {
        // Each pass replaces n points with n−1 blends at t until one remains, so n points give a
        // curve of degree n−1; an empty list throws on p[0].
        if (p.Count < 2) return p[0];

        List<Vector3> temp = new List<Vector3>();

        for (int i = 0; i < p.Count - 1; i++)
        {
            Vector3 v = (1 - t) * p[i] + t * p[i + 1];
            temp.Add(v);
        }

        return GetBezierPoint(t, temp);
    }

    /// <summary>
    /// 伯恩斯坦多项式
    /// </summary>
    public static Vector3 GetBezierPoint(float t, List<Transform> p)
    {
        // Positions are read once, at call time.
        if (p.Count < 2) return p[0].position;

        List<Vector3> temp = new List<Vector3>();

        for (int i = 0; i < p.Count; i++)
        {
            temp.Add(p[i].position);
        }
        return GetBezierPoint(t, temp);
    }
}
