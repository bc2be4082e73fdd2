/*
 * Central MonoBehaviour that ticks every registered ISchedulable through a pluggable update
 * strategy. Each registered object becomes an Info entry kept in a lookup map and either in an
 * every-frame list or in per-priority queues. Dynamic entries also join a balancing queue that a
 * coroutine re-prioritizes by distance to a target. Removal and priority moves only set flags, and
 * the queues drop flagged entries when they next reach them. Registrations made before Awake are
 * buffered in a static list.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Debug = UnityEngine.Debug;

public class Scheduler : MonoBehaviour {

    #region info
    /// <summary>
    /// Per-object scheduling record: one processing id per queue, the time of the last tick, and a
    /// bit set naming the queues the entry should leave.
    /// </summary>
    public class Info
    {
        const int MASK = 7;
        public ISchedulable obj;
        public SchedulePriority priority;
        public float tickTime = 0;
        private QueueFlag _removeMe;

        /// <summary>
        /// One slot per QueueId. Take compares the slot with the current pass id to know whether
        /// the entry was already visited.
        /// </summary>
        private byte[] _processingFlags = new byte[(int)QueueId.Count];


        public bool IsProcessed(QueueId queue, byte processingId)
        {
            return _processingFlags[(int)queue] == processingId;
        }
        public void SetProcessed(QueueId queue, byte processingId)
        {
            _processingFlags[(int)queue] = processingId;
        }

        public bool IsToRemove(QueueFlag queue)
        {
            // True only when every bit of queue is set in _removeMe.
            return (_removeMe & queue) == queue;
        }

        public void SetRemoveFlag(QueueFlag queue)
        {
            _removeMe |= queue;
        }

        public void ClearRemoveFlag(QueueFlag queue)
        {
            _removeMe &= ~queue;
        }
    }
    #endregion

    #region INSTANCE

    [SerializeField] protected BaseUpdateStrategy _strategy; //Strategy for objects updating
    public static Scheduler Instance { get; private set; }
    private SchedulableCollection _objects = new SchedulableCollection(); //Objects to update
    private List<Info> _unrestriced = new List<Info>(); //Object to update each frame( dont care about time budgeting)
    Dictionary<ISchedulable, Info> _mapping = new Dictionary<ISchedulable, Info>(); //Helper dictionary for fast search objects info by sheduleble interface
    /// <summary>
    /// Static so that objects enabling before any Scheduler awakes are not lost. Awake adds them
    /// all and then clears it.
    /// </summary>
    static List<ISchedulable> _waiting = new List<ISchedulable>(); //objects waiting to be registered (in Awake)

    //schedulable objects that called register/unregister must go to active phase, its different frames. Instanted scheduler must be in scene
    public static void Register(ISchedulable schedulable)
    {
        if (Instance != null)
            Instance.Add(schedulable);
        else
            _waiting.Add(schedulable);
    } 
    public static void Unregister(ISchedulable schedulable)
    {
        if (Instance != null)
            Instance.Remove(schedulable);
    }

    void Awake()
    {
        Instance = this;
        foreach(var item in _waiting)
        {
            Add(item);
        }
        _waiting.Clear();
    }

    public void Add(ISchedulable schedulable)
    {
        // Dictionary.Add throws on a key already present, so the same object must not be added
        // twice without a Remove in between.
        var info = new Info() { obj = schedulable, priority = schedulable.Priority };
        _mapping.Add(schedulable, info);
        if (info.priority == SchedulePriority.Unrestricted)
        {
            _unrestriced.Add(info);
        }
        else
        {
            
            // Dynamic entries start at Normal and are the only ones put in the balancing queue, so
            // only they get reprioritized.
            if (info.priority == SchedulePriority.Dynamic)
            {
                info.priority = SchedulePriority.Normal;
                _balancing.Enqueue(info);
            }
            _objects.Add(info);
        }
    }

    public void Remove(ISchedulable schedulable)
    {
        Info info;
        if (_mapping.TryGetValue(schedulable, out info))
        {
            // Marks the entry with the All flag instead of searching every queue. Each queue that
            // finds its own flag set discards the entry when it next reaches it.
            info.SetRemoveFlag(QueueFlag.All);
            _mapping.Remove(schedulable);
        }
    }

    public void SetTarget(Transform target)
    {
        _target = target;
    }

    /// <summary>
    /// Moving an entry flags it to leave its old queue and clears the flag for the new one. An
    /// entry still sitting in the new queue from earlier therefore stays there instead of being
    /// enqueued twice. Objects implementing IPriorityCallback are told of the change.
    /// </summary>
    public void SetPriority(Info item, SchedulePriority priority)
    {
        if(item.priority != priority)
        {
            item.SetRemoveFlag(item.priority.GetQueueFlag());
            item.ClearRemoveFlag(priority.GetQueueFlag());
            item.priority = priority;
            if (!_objects.Acquire(priority).Contains(item))
                _objects.Add(item);
            if(item.obj is IPriorityCallback)
            {
                (item.obj as IPriorityCallback).OnPriorityChanged(priority);
            }
        }
    }

    void OnDestroy()
    {
        Instance = null;
        _objects.Clear();
        _mapping.Clear();
        _waiting.Clear();
    }
    #endregion

    #region UPDATING
    void Update()
    {
        if(_target == null)
        {
            Debug.Log("Target is not set. Main camera will be a target.");
            _target = Camera.main.transform;
        }

        // Begin and End bracket the frame, so the strategy's timer covers both the every-frame
        // list and the queues. Unrestricted entries are ticked first.
        _strategy.Begin();
        _strategy.TickUnrestricted(_unrestriced);
        _strategy.Tick(_objects);
        _strategy.End();
    }
    #endregion

    #region PRIORITY_BALANCER

    [SerializeField] private Transform _target; //distance center for priority calculations
    [SerializeField] protected PriorityBalancer _balancer;
    private SchedulableList _balancing = new SchedulableList(QueueId.Balancing);

    void Start()
    {
        if (_balancer != null)
            StartCoroutine(UpdatePriorities());
    }
    /// <summary>
    /// Waits one second, then every 0.1 s rebalances a tenth of the balancing queue, but at least
    /// 10 entries: 250 entries give 25 per step, and 40 give 10.
    /// </summary>
    IEnumerator UpdatePriorities()
    {
        yield return new WaitForSeconds(1.0f);
        byte processingId = 0;
        while(true)
        {
            // A new id each pass lets Take stop once it returns to an entry already handled in
            // this pass.
            processingId++;
            var pos = _target.position;
            int count = Mathf.Max(_balancing.Count / 10, 10);
            var info = _balancing.Take(processingId);
            while(count > 0 && info != null)
            {

                _balancer.UpdatePriority(info, pos, this);
                count--;
                info = _balancing.Take(processingId);
            }
            yield return new WaitForSeconds(0.1f);
        }
    }
    #endregion

    //Some debug helpers
    #region DEBUG

    /// <summary>
    /// Build number of ticked objects by different queues
    /// </summary>
    /// <param name="report"></param>
    public void BuildReport(System.Text.StringBuilder report)
    {
        report.Append("Total: ").Append(_mapping.Count).AppendLine();
        report.AppendLine("---------------");
        report.Append("Idle: ").Append(_objects.GetCount(SchedulePriority.Idle)).AppendLine();
        report.Append("Low: ").Append(_objects.GetCount(SchedulePriority.Low)).AppendLine();
        report.Append("Normal: ").Append(_objects.GetCount(SchedulePriority.Normal)).AppendLine();
        report.Append("High: ").Append(_objects.GetCount(SchedulePriority.High)).AppendLine();
        report.Append("Unrestricted: ").Append(_unrestriced.Count).AppendLine();
        report.AppendLine("---------------");
    }

    [Header("Debug")]
    [SerializeField] protected bool _dbgDrawPriorities = false;
    [SerializeField] protected float _gizmosRadius = 3.0f;

    void OnDrawGizmosSelected()
    {
        // Gizmos center on the target, or on the scheduler itself before a target exists. The
        // rings show the balancer's high, normal and low ranges.
        var target = _target != null ? _target: transform;
        var pos = target.position;
        if(_balancer != null)
        {

            Gizmos.color = Color.red;
            Gizmos.DrawWireSphere(pos, _balancer.highRange);

            Gizmos.color = Color.yellow;
            Gizmos.DrawWireSphere(pos, _balancer.normalRange);

            Gizmos.color = Color.blue;
            Gizmos.DrawWireSphere(pos, _balancer.lowRange);
        }
        if(_dbgDrawPriorities)
        {
            foreach (var item in _mapping.Values)
            {
                // Unrestricted entries match none of the checks below and keep the default red.
                Color color = Color.red;
                if (item.priority == SchedulePriority.High)
                    color = Color.red;
                if (item.priority == SchedulePriority.Normal)
                    color = Color.yellow;
                if (item.priority == SchedulePriority.Low)
                    color = Color.blue;
                if (item.priority == SchedulePriority.Idle)
                    color = Color.grey;
                Gizmos.color = color;
                Gizmos.DrawSphere(item.obj.transform.position, _gizmosRadius);
            }
        }

    }
    #endregion
}
