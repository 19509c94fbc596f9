/*
 * Script-facing task. A condition array is polled on a Timer every conditionUpdateTime seconds.
 * Once it holds, the task marks itself fulfilled, runs its reward actions and raises the static
 * E_OnFulfil event. SetCondition starts polling at once, so a reward set afterward is missed if
 * the condition is already true.
 */
using UnityEngine;
using Newtonsoft.Json;

public class Task {
	[FunctionInfo(Name = "最后创建的任务")]
	public static Task lastCreatedTask;

	//完成条件
	ConditionDataArray cda;
	//完成奖励
	ActionDataArray ada;

	string describe;
	string rewardDescribe;

	[FunctionInfo(Name = "最后完成的任务")]
	public static Task lastFulfilledTask;

	//是否完成
	bool isFulfil;
	//更新条件的时间
	float conditionUpdateTime = 1;

	[FunctionInfo(Name = "创建", Text = "创建一个任务")]
	public static Task Create(){
		Task task = new Task();
		lastCreatedTask = task;
		return task;
	}

	[FunctionInfo(Name = "设置完成条件", Text = "设置·的完成条件为·")]
	public void SetCondition(ConditionDataArray cda){
		this.cda = cda;
		OnUpdate();
	}

	[FunctionInfo(Name = "设置完成奖励", Text = "设置·的完成奖励为·")]
	public void SetAction(ActionDataArray ada){
		this.ada = ada;
	}

	[FunctionInfo(Name = "设置介绍", Text = "设置·的介绍为·")]
	public void SetDescribe(string describe){
		this.describe = describe;
	}

	[FunctionInfo(Name = "设置奖励介绍", Text = "设置·的奖励介绍为·")]
	public void SetRewardDescribe(string rewardDescribe){
		this.rewardDescribe = rewardDescribe;
	}

	[FunctionInfo(Name = "设置条件更新时间", Text = "设置·的条件更新时间为·秒")]
	public void SetConditionUpdateTime(float time = 1){
		// Takes effect from the next scheduled check.
		conditionUpdateTime = time;
	}

	//---Event
	[FunctionInfo(Name = "当任务完成")]
	public static event Data.D_Void E_OnFulfil;

	[FunctionInfo(Name = "任务完成？", Text = "·是完成的")]
	public bool IsFulfil(){
		return isFulfil;
	}

	[FunctionInfo(Name = "更新任务", Text = "使·更新")]
	public void OnUpdate(){
		// A fulfilled task stops rescheduling itself. Without a condition it keeps polling but
		// never fulfils.
		if (isFulfil) {
			return;
		}

		if (cda != null && cda.CheckingCondition()) {
			OnFulfil();
		} else {
			//---每隔一段条件更新时间检测一次
			Timer.Create(OnUpdate, conditionUpdateTime);
		}
	}

	[FunctionInfo(Name = "完成任务", Text = "使·直接完成")]
	public void OnFulfil(){
		// lastFulfilledTask is set before the rewards run and the event fires.
		isFulfil = true;
		lastFulfilledTask = this;
		//---根据事件组执行内容
		if (ada != null) {
			ada.Run(null);
		}
		if (E_OnFulfil != null) {
			E_OnFulfil();
		}
	}
}
