/*
 * Keeps a Button's interactable flag in step with whether the player can afford a given Price.
 * Start waits frame by frame until Core.Player exists and is initialized, then subscribes to its
 * OnChanged event. SetPrice stores the price and re-evaluates at once, and each later player
 * change re-evaluates again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Clicker
{
    /// <summary>
    /// controls button interactable state in accordance to target price and player's balance
    /// </summary>
    public class PurchaseButtonDisabler : MonoBehaviour
    {
        private Price targetPrice;
        private Button btn;

        private void Awake()
        {
            btn = GetComponent<Button>();
        }

        private IEnumerator Start()
        {
            while (Core.Player == null || !Core.Player.Initialized)
            {
                yield return null;
            }

            Core.Player.OnChanged += onPlayerChanged;
        }

        private void OnDestroy()
        {
            Core.Player.OnChanged -= onPlayerChanged;
        }

        private void onPlayerChanged()
        {
            // Until SetPrice has been called there is nothing to compare, so the button keeps
            // whatever state it already had.
            if (targetPrice != null)
            {
                btn.interactable = Core.Player.EnoughMoney(targetPrice);
            }
        }

        public void SetPrice(Price price)
        {
            targetPrice = price;
            // Evaluated immediately so the button reflects the new price without waiting for the
            // next player change.
            onPlayerChanged();
        }
    }
}
