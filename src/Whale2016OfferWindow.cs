/*
 * A timer offer window that adds nothing to TimerOfferWindow.
 */
using UnityEngine;

public class Whale2016OfferWindow : TimerOfferWindow
{

}
