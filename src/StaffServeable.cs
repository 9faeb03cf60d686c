/// <summary>
/// Something a staff member is sent to serve (Table, HostTable); Staff marks arrival and release.
/// </summary>
public interface StaffServeable {
	void setStaffOnDuty(Staff s, bool isAtSite);
	void setStaffAtSite(bool b);
}
