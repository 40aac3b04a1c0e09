/*
 * Pairs one bundle's info with the progress and completion callbacks of a download.
 */
using System;
using Ionic.Zlib;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class DownloadRequestInfo
{
	public SingleBundleInfo Info;
	public Action<string,float> HandleProgress;
	public Action<bool> HandleComplete;
}
