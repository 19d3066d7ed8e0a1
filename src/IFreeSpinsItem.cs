/*
 * Interface for a free-spins list entry with get and send events.
 */
using System;

public interface IFreeSpinsItem {
	event Action<int> GetBtnClick;
	event Action<int> SendBtnClick;

	bool CanGet { get; }
	bool CanSend { get; }
	int Puid { get; }

	void UpdateState (SpinsChangeType type);
	void Init (object data);
}
