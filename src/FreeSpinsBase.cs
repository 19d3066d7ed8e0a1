/*
 * Shared base for free-spin list items that raises GetBtnClick or SendBtnClick with the item's
 * Puid when a subclass calls GetSpins or SendSpins. GetSpins shows UIFreeSpinsMax and raises
 * nothing once the wheel energy has reached maxTili.
 */
using System;
using UnityEngine;

public abstract class FreeSpinsBase : MonoBehaviour, IFreeSpinsItem
    {
        public event Action<int> GetBtnClick;
        public event Action<int> SendBtnClick;
        protected void GetSpins()
        {
            if (Global.wheelData.energy >= Global.wheelData.maxTili)
            {
                UIFreeSpinsMax.Show();
                return;
            }
            if (GetBtnClick != null)
            {
                GetBtnClick(Puid);
            }
        }

        protected void SendSpins()
        {
            if (SendBtnClick != null)
            {
                SendBtnClick(Puid);
            }
        }

        public abstract bool CanGet { get; }
        public abstract bool CanSend { get; }
        public abstract int Puid { get; }
        public abstract void UpdateState(SpinsChangeType type);
        public abstract void Init(object data);
}
