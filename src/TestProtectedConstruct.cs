/*
 * Shows that a protected base constructor can be reached through a derived class's public
 * constructor.
 */
using UnityEngine;

public class TestProtectedConstruct: MonoBehaviour
{
    private void Start()
    {
        // Logs the Test_1 message first, because a base constructor always runs before the derived
        // constructor body.
        var t = new Test_2();
        // TestMethod is inherited unchanged from Test_1.
        t.TestMethod();
    }
    // Update is called once per frame
    private void Update()
    {
    }
}

public class Test_1
{
    /// <summary>
    /// Being protected, this constructor can only be called from derived types, so new Test_1() is
    /// not allowed outside them.
    /// </summary>
    protected Test_1()
    {
        Debug.Log("protected--Test_1");
    }
    public void TestMethod()
    {
        Debug.Log("TestMethod--Test_1");
    }
}
public class Test_2: Test_1
{
    public Test_2()
    {
        Debug.Log("public--Test_2");
    }
}
