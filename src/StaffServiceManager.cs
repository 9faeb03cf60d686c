/*
 * Turns customer events into service tasks held in a static pending list keyed by service type.
 * Each list is kept sorted with VIP customers first, then by least time left before the customer's
 * next state. AssignTasks matches reception tasks to the nearest idle staff recorded as reachable
 * from the host table. It matches product-serving tasks to idle staff reachable from the table,
 * sending them to a product counter instead. Awake enforces a single instance, which Reset relies
 * on.
 */
using UnityEngine;
using System.Collections.Generic;
using System;


public class ServiceTask: IComparable
{

	public ServiceType type;
	public Customer customer;
	public Transform target;

	public ServiceTask(ServiceType type, Customer customer, Transform target)
	{
		this.type 		= type;
		this.customer 	= customer;
		this.target 	= target;
	}

	/// <summary>
	/// A VIP sorts before a non-VIP, and two VIPs compare equal without checking time. Among
	/// non-VIPs, A with 3 and B with 8 time left gives A.CompareTo(B) = -1, so A comes first.
	/// </summary>
	public int CompareTo(object o)
	{
       	ServiceTask st = o as ServiceTask;

       	if(customer.vipData != null)
       	{
       		if(st.customer.vipData != null)
       			return 0;
       		else
       			return -1;
       	}
       	else
       	{
       		if(st.customer.vipData != null)
       			return 1;
       	}
       	
       	if(customer.getToNextStateTimeLeft() <  st.customer.getToNextStateTimeLeft())
        	return -1;
       	else if (customer.getToNextStateTimeLeft() >  st.customer.getToNextStateTimeLeft())
        	return 1;
       else
        	return 0;
	}
}


public class StaffServiceManager : MonoBehaviour {
	static StaffServiceManager _Instance;

	/// <summary>
	/// Static, so it outlives any instance until Reset or RemoveAllPendingTasks replaces it.
	/// </summary>
	public static Dictionary<ServiceType,List<ServiceTask>> ServicePendingList = new Dictionary<ServiceType, List<ServiceTask>>();

	public static bool IsEnabled = true;


	public static void Reset()
	{
		ServicePendingList = new Dictionary<ServiceType, List<ServiceTask>>();
		IsEnabled = true;
		// Dereferences _Instance, so an instance must already have passed Awake.
		_Instance.removeListeners();
	}

	void Awake()
	{
		// The count includes this object, so any second manager destroys itself before it can
		// overwrite _Instance.
		if(FindObjectsOfType(typeof(StaffServiceManager)).Length > 1)
		{
			Debug.LogWarning("More than 1 Staff Service Maanger?");
            DestroyImmediate(gameObject);
            return;
		}

		_Instance = this;
	}

	// Use this for initialization
	void Start () {
		addListeners();
	}
	
	void OnDestroy() 
	{
		removeListeners();
	}

	private void addListeners()
	{
		Customer.OnCustomerReachedHostTable += onCustomerReachedHostTable;
		Customer.OnCustomerRequestedProduct += OnCustomerRequestedProduct;
	}

	private void removeListeners()
	{
		Customer.OnCustomerReachedHostTable -= onCustomerReachedHostTable;
		Customer.OnCustomerRequestedProduct -= OnCustomerRequestedProduct;
	}
	
	void onCustomerReachedHostTable( Customer c)
	{
		AddTaskToPendingList(new ServiceTask(ServiceType.Reception, c, c.targetHostTable.transform));
	}

	// Customer in wait to use product
	void  OnCustomerRequestedProduct( Customer c)
	{
		AddTaskToPendingList(new ServiceTask(ServiceType.ProductServing, c,  c.getTableUsed().transform ));
	}

	public static void AssignTasks()
	{
		if(!IsEnabled)
		{
			return;
		}

		List<ServiceTask> removingSt = new List<ServiceTask>();

		if(ServicePendingList.ContainsKey(ServiceType.Reception))
		{
			List<ServiceTask> pendingSts = ServicePendingList[ServiceType.Reception];


			foreach(ServiceTask st in pendingSts)
			{
				// Customers who have left the reception waiting states no longer need the task, so
				// it is dropped.
				if(st.customer.state != CustomerState.AskForChair && st.customer.state != CustomerState.WaitAtReception)
				{
					removingSt.Add(st);
					continue;
				}

				HostTable h 		= st.target.GetComponent<HostTable>();

				// Table isn't on use
				if(!h.isStaffOnDuty())
				{
					// Has the idle staffs list already in the staff manager
					if(StaffManager.HostTableReachableIdleStaffs.ContainsKey(h))
					{
						List<Staff> idleStaffsInSameDzone = StaffManager.HostTableReachableIdleStaffs[h];
						// Check that whether there is idle staffs at the host tbale
						if(idleStaffsInSameDzone != null && idleStaffsInSameDzone.Count > 0)
						{
							// Select a staff from the list based on distance, cloest distance takes the task
							Staff staffCloset 			=  idleStaffsInSameDzone[0];
							// Nearest by squared distance. The strict < keeps the earlier staff on
							// ties: squared distances 9, 4, 4 pick the second staff.
							float closestDistanceSqr 	= (staffCloset.transform.position - h.transform.position).sqrMagnitude;
							foreach(Staff s in idleStaffsInSameDzone)
							{
								float d = (s.transform.position - h.transform.position).sqrMagnitude;
								if(d < closestDistanceSqr)
								{
									closestDistanceSqr 	= d;
									staffCloset 		= s;
								}
							}

							if(staffCloset)
							{
								h.setStaffOnDuty(staffCloset, false);	// Tell the host table it's on use now
								removingSt.Add(st);
								AssignTaskTo(staffCloset, st);
							}
						}
					}
				}
			}

			// Removal waits until after the loop because a List cannot be changed during its
			// foreach.
			foreach(ServiceTask st in removingSt)
			{
				RemoveTaskFromPendingList(st);
			}
		}

		if(ServicePendingList.ContainsKey(ServiceType.ProductServing))
		{
			List<ServiceTask> pendingSts = ServicePendingList[ServiceType.ProductServing];
			foreach(ServiceTask st in pendingSts)
			{
				if(st.customer.state != CustomerState.WaitToUseProduct)
				{
					removingSt.Add(st);
					continue;
				}

				Table t 		= st.target.GetComponent<Table>();

				// Tables with no reachable-idle entry are skipped; the task stays pending for a
				// later call.
				if(!StaffManager.TableReachableIdleStaffs.ContainsKey(t))
					continue;

				List<Staff> idleStaffsInSameDzone = StaffManager.TableReachableIdleStaffs[t];

				if(idleStaffsInSameDzone != null && idleStaffsInSameDzone.Count > 0)
				{
					Staff staffCloset 			= null;
					// Select a staff from the list based on distance, cloest distance takes the task
					 

					foreach(Staff s in idleStaffsInSameDzone)
					{
						// The outer loop only looks for the first idle staff with an available
						// counter. The task then goes to whichever idle staff is closest to that
						// counter, which need not be s. The break ends the search after one
						// assignment.
						ProductCounter pc = StaffManager.PickRandomProductCounterAvailableTo(s);
						if(pc != null)
						{
							staffCloset 			= idleStaffsInSameDzone[0];
							float closestDistanceSqr 	= (staffCloset.transform.position - pc.transform.position).sqrMagnitude;
							foreach(Staff staff in idleStaffsInSameDzone)
							{
								float d = (staff.transform.position - pc.transform.position).sqrMagnitude;
								if(d < closestDistanceSqr)
								{
									closestDistanceSqr 	= d;
									staffCloset 		= staff;
								}
							}

							removingSt.Add(st);
							// The task's target becomes the counter, while the table is marked on
							// duty separately.
							st.target = pc.transform;
							AssignTaskTo(staffCloset, st);
							t.setStaffOnDuty(staffCloset, false);	// Tell the table it's on use now
							break;
						}

					}
				}

			}

			foreach(ServiceTask st in removingSt)
			{
				RemoveTaskFromPendingList(st);
			}
		}
	}

	public static void AssignTaskTo(Staff s, ServiceTask st)
	{
		// Remove from idle lists
		StaffManager.RemoveStaffFromIdleLists(s);
		// The staff leaves the idle lists before receiving the task.
		s.setServiceTask(st);
	}

	public static void AddTaskToPendingList(ServiceTask st)
	{
		if(!ServicePendingList.ContainsKey(st.type))
		{
			ServicePendingList.Add(st.type, new List<ServiceTask>());
		}

		ServicePendingList[st.type].Add(st);

		// Re-sorts every list after each add, so all pending lists stay in priority order.
		ProritizeTasks();
	}

	public static void RemoveTaskFromPendingList(ServiceTask st)
	{
		if(ServicePendingList.ContainsKey(st.type))
		{
			ServicePendingList[st.type].Remove(st);

			ProritizeTasks();
		}
		else
		{
			Debug.LogWarning("No key for this service task");
		}
	}

	public static void RemoveAllPendingTasks()
	{
		// Unlike Reset, this leaves IsEnabled and the event subscriptions as they are.
		ServicePendingList = new Dictionary<ServiceType, List<ServiceTask>>();
	}

	public static void RemoveTasksAssignedFromAllStaffs()
	{
    	foreach(KeyValuePair<string, Staff> kv in StaffManager.OnDutyActiveStaffs)
    	{
    		kv.Value.abandonTaskAssigned();
    	}
	}

	public static void  ProritizeTasks()
	{	
		foreach(KeyValuePair< ServiceType, List<ServiceTask> > kv in ServicePendingList)
		{
			// List.Sort uses ServiceTask.CompareTo and is not stable, so tasks of equal priority
			// may swap places.
			kv.Value.Sort();
		}
	}
}
