/*
 * Sets the canvas sorting order to the chosen Order's index in the sort array, so later entries
 * draw above earlier ones.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(Canvas))]
public class CanvasSortOrder : MonoBehaviour
{
	public enum Order
	{
		Game,
		Login,
        Guide,
        PetGuide,
		TopTip,
		Update,
	}

	public Order order;

	private static Order[] sort = new Order[]
	{
		Order.Game,
		Order.Login,
	    Order.Guide,
        Order.PetGuide,
		Order.TopTip,
		Order.Update,
	};

	void Awake()
	{
		Canvas canvas = GetComponent<Canvas>();
		canvas.sortingOrder = Array.IndexOf(sort, order); ;
	}
}
