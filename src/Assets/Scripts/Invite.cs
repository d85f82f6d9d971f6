/*
 * Fields only: scene objects set in the Unity Inspector, plus grid layout values for a list of
 * FriendInviteSlot components.
 */
using System.Collections.Generic;
using UnityEngine;


public class Invite : MonoBehaviour
{

	public GameObject pop_ups_controller_go;
	public GameObject label_txt;
	public GameObject close_btn;
	public GameObject send_btn;
	public GameObject description_txt_go;

	public GameObject friends_slots_container_go;

	public GameObject panel_mask_go;
	public GameObject arrow_up_go;
	public GameObject arrow_down_go;
	public GameObject select_all_go;

	public GameObject friend_invite_slot_pf;

	private PopUpsController _pop_ups_controller;
	
	private string _gift_type;

	private List<FriendInviteSlot> _friends_slotes;
	private int _rows_quantity; // for X row layout
	/// <summary>
	/// Starting x and y for the slot grid. With 4 slots per row and 3 per column, the grid holds 12
	/// slots.
	/// </summary>
	private float _start_x = -190.0f;
	private float _start_y = 90.0f;
	private int _slotes_per_row = 4;
	private int _slotes_per_column = 3;
	private float _row_height = 100.0f;
}
