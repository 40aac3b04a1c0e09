/*
 * Spins this object around its local z axis by 2 degrees each frame, and at Start uses reflection
 * on an XmlDocument to report whether its type implements a given set of interfaces. Main parses a
 * small XML string, takes its runtime type and passes MyInterfaceFilter to Type.FindInterfaces
 * once for each interface name. Formula solves a quadratic equation and logs the result.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Xml;
using UnityEngine;
using UnityEngine.UI;

public class TestRectTransform : MonoBehaviour
{
    public Image Target;
    private void Start()
    {
        Main();
    }

    /// <summary>
    /// Solves a*x*x + b*x + c = 0 using the discriminant. For a=1, b=-3, c=2 the discriminant is 1,
    /// giving x1=2 and x2=1, and 2 is returned. For a=1, b=2, c=1 it is 0, giving -1. A negative
    /// discriminant logs an error and returns 0. A zero a gives infinity or NaN, because double
    /// division does not throw.
    /// </summary>
    private double Formula(double a, double b, double c)
    {
        double x1;  // result 1 
        double x2;  // result 2 
        double result;
        if ((b * b) - 4 * a * c > 0)
        {
            x1 = (-b + Math.Sqrt(b * b - 4 * a * c)) / (2 * a);
            x2 = (-b - Math.Sqrt(b * b - 4 * a * c)) / (2 * a);
        }
        else if ((b * b) - 4 * a * c == 0)
        {
            x1 = (-b + Math.Sqrt(b * b - 4 * a * c)) / (2 * a);
            x2 = x1;
        }
        else
        {
            LogUtil.LogError(string.Format("此参数下的一元二次方程无解,{0},{1},{2}", a, b, c));
            return 0;
        }
        LogUtil.Log(string.Format("此参数下的一元二次方程解:,x1 = {0},x2 = {1}", x1, x2));
        return x1;
    }
    // Update is called once per frame
    private void Update()
    {
        this.transform.Rotate(Vector3.forward, 2);
    }

    static public void Main()
    {

        try
        {
            // Create an instance of XmlDocument to work with.
            XmlDocument xmldoc = new XmlDocument();

            // Load some XML from a string.
            xmldoc.LoadXml("<book genre='novel' ISBN='1-861001-57-5'>" +
                                "<title>Pride And Prejudice</title>" +
                           "</book>");

            // Get the Type information for the XmlDocument class.
            Type t = xmldoc.GetType();

            // Select all the interfaces that the XmlDocument type supports.
            TypeFilter myfilter = new TypeFilter(MyInterfaceFilter);

            // Type.ToString yields the namespace-qualified name, so the criteria must be written
            // in that form to match.
            string[] myInterfaceArr ={"System.Collections.IEnumerable",
                   "System.Collections.ICollection"};

            for (int i = 0; i < myInterfaceArr.Length; i++)
            {
                // FindInterfaces calls the filter once for each interface the type implements,
                // passing the current name as criteria, and returns those for which it answered
                // true.
                Type[] myIntfType = t.FindInterfaces(myfilter, myInterfaceArr[i]);
                // An empty array means no interface of that name was found.
                if (myIntfType.Length != 0)
                {
                    Debug.Log(string.Format("{0} implements the interface {1}.",
                       t, myInterfaceArr[i]));
                    // Display the supported interfaces.
                    for (int j = 0; j < myIntfType.Length; j++)
                        Debug.Log(
                           string.Format("Interfaces supported: {0}.",
                             myIntfType[j])) ;
                }
                else
                    Debug.Log(string.
                       Format("{0} does not implement the interface {1}.",
                       t, myInterfaceArr[i]));
            }
        }
        catch (ArgumentNullException e)
        {
            Debug.Log("ArgumentNullException: " + e.Message);
        }
        catch (TargetInvocationException e)
        {
            Debug.Log("TargetInvocationException: " + e.Message);
        }
        catch (Exception e)
        {
            Debug.Log("Exception: " + e.Message);
        }
    }

    /// <summary>
    /// Matches one interface type against the criteria by comparing string forms, so only an exact
    /// full-name match counts.
    /// </summary>
    static public bool MyInterfaceFilter(Type typeObj, object criteriaObj)
    {
        if (typeObj.ToString() == criteriaObj.ToString())
            return true;
        else
            return false;
    }
}
