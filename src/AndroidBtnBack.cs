/*
 * Handles the Android back button by keeping a stack of open windows, built from "WindowChange"
 * and "CloseWindow" events that carry a BackInfo. OnClick works in priority order: it closes the
 * newest window first; with no windows left, it quits on the home screen, asks to quit while
 * loading, or steps the game camera back.
 */
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine;

/// <summary>
/// Android按钮返回类
/// </summary>
public class AndroidBtnBack
{
	/// <summary>
	/// Single static instance that owns the window list; Init must run before OnClick, or OnClick
	/// fails on a null reference.
	/// </summary>
	private static AndroidBtnBack btnBack;
	//窗口添加List
	private List<BackInfo> list;

	//初始化
	public static void Init()
	{
		btnBack = new AndroidBtnBack ();
		EventCenter.AddListener("WindowChange",btnBack.OnWindowOpen);
		EventCenter.AddListener("CloseWindow",btnBack.OnWindowClose);
		btnBack.list = new List<BackInfo>();
	}

	//窗口添加进来的时候
	private void OnWindowOpen(object obj)
	{
		// Reopening a window that is already listed moves it to the front instead of adding a
		// second entry, e.g. [B, A] plus A gives [A, B].
		BackInfo info = (BackInfo)obj;
		foreach (BackInfo tmp in list) 
		{
			if (tmp.name.Equals(info.name)) 
			{
				list.Remove(tmp);
				break;
			}
		}
		list.Insert(0, info);
	}

	//窗口关闭移除的时候
	private void OnWindowClose(object obj)
	{
		BackInfo info = (BackInfo)obj;
		// A close that asks to clean the list forgets every window at once; otherwise only the
		// first entry with a matching name is removed.
		if (info.isCleanList) 
		{
			list.Clear ();
		}
		else 
		{
			for (int i = 0; i < btnBack.list.Count; i++) 
			{
				if (info.name.Equals(list[i].name)) 
				{
					list.RemoveAt(i);
					break;
				}
			}
		}
	}

	//按了返回按钮做出的动作
	public static void OnClick()
	{
		// The back button does nothing while the menu is moving, while any guide is running, while
		// a forced quit dialog is up or while loading is active.
		if ((Global.gameStatus == GameStatus.Playing && (UIMenu.isMoving || Global.userData.guide > 0 || UIMap.isGuiding || NewbieGuide.petGuiding)) || UIQuit.isForce || GameLoading.activeTimes > 0)
		{
			return;
		}

		if (btnBack.list.Count > 0)
		{
			DisposeWindow();
		}
		else if(Global.gameStatus == GameStatus.Home)
		{
			Application.Quit();
		}
		else if(Global.gameStatus == GameStatus.Loading)
		{
			UIQuit.Show();
		}//游戏中的镜头移动
		else
		{
			DisposeCamera();
		}
	}

	//处理窗口
	private static void DisposeWindow()
	{
		// Closes the top window and then opens whatever is on top afterwards. The count is checked
		// again because the close callback may remove entries from the list.
		if (btnBack.list[0].close != null)
		{
			btnBack.list[0].close();
		}

		if (btnBack.list.Count > 0 && btnBack.list [0].open != null)
		{
			btnBack.list[0].open();
		}
	}

	//处理相机移动(处理比较麻烦，就不用上面同样的代码了)
	private static void DisposeCamera()
	{
		switch (Global.camera.status)
		{
		// Pet view steps back to Island, Island steps back to Play, and the play-type views open
		// the quit dialog.
		case CameraStatus.Pet :
			CoroutineProxy.Start(Global.camera.Play(CameraStatus.Island, 0f));
			break;
		case CameraStatus.Island :
			CoroutineProxy.Start(Global.camera.Play(CameraStatus.Play, 0f));
			break;
		case CameraStatus.Play :
		case CameraStatus.Attack :
		case CameraStatus.Steal :
		case CameraStatus.StealSelected :
			UIQuit.Show();
			break;
		}
	}
}


/// <summary>
/// back信息的类
/// </summary>
public class BackInfo
{
	public string name; //名称
	public bool isCleanList; //是否清空列表
	public UnityAction open; //执行方法
	public UnityAction close; //关闭方法

	public BackInfo(string name)
	{
		this.name = name;
	}
}
