/*
 * Pairs an item master entry with the count the user holds and a flag marking it as new.
 */
using UnityEngine;

public class UserItemData {
	public ItemMaster master;
	public int haveNum;
	public bool isNew;
}
