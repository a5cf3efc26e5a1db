/*
 * Queues save data by path and writes it through the platform persistency layer, either in one
 * blocking pass or through a coroutine that waits while storage is busy. QueueSave keeps one
 * pending entry per path, so a later save for the same path replaces the earlier data. The
 * synchronous existence check and load first try to flush the queue, and they return false or an
 * empty string when persistency is busy. The static Instance holds the first manager to wake, and
 * any later copy destroys its own GameObject.
 */
using System.Collections;
using System.Collections.Generic;
using Ambrosia;
using UnityEngine;

public class AGSaveLoadManager : MonoBehaviour
{
    public static AGSaveLoadManager Instance;
    System.Threading.Tasks.Task currentTask = null;
    private List<QueuedOperation> queuedOperations = new List<QueuedOperation>();

    void Awake()
    {
        //(Keeps a single instance of manager to avoid double manager scenarios.)
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Checks Save File Existing and does not wait
    /// </summary>
    public bool ExistsSync(QueuedOperation operation)
    {
        //Early exit
        if (AGPlatformManager.Instance.Persistency.IsBusy())
        {
            return false;
        }

        // Pending saves are flushed before reading so the result can reflect data that was queued
        // but not yet written; if storage turned busy, the flush writes nothing.
        if (queuedOperations.Count > 0)
        {
            SaveGameSync();
        }

        return AGPlatformManager.Instance.Persistency.ExistsSync(operation.path).Item2;
    }

    public string LoadSync(QueuedOperation operation)
    {
        //Early exit
        if (AGPlatformManager.Instance.Persistency.IsBusy())
        {
            return string.Empty;
        }

        if (queuedOperations.Count > 0)
        {
            SaveGameSync();
        }

        return AGPlatformManager.Instance.Persistency.LoadSync<string>(operation.path).Item2;
    }

    public void QueueSave(QueuedOperation operation)
    {
        // Matching is by exact path string; a match is replaced in place and keeps its queue slot,
        // so queuing A, B, then A again leaves A (new data) first and B second.
        for (int i = 0; i < queuedOperations.Count; i++)
        {
            if (queuedOperations[i].path == operation.path)
            {
                queuedOperations[i] = operation;
                return;
            }
        }

        queuedOperations.Add(operation);
    }

    public void SaveGameSync()
    {
        if (!AGPlatformManager.Instance.Persistency.IsBusy())
        {
            // The count is captured once and each pass takes index 0, so writes go oldest first
            // and the list ends empty; when storage is busy nothing is written and the queue is
            // left intact.
            for (int i = queuedOperations.Count, j = 0; j < i; j++)
            {
                QueuedOperation oldestOperation = queuedOperations[0];
                queuedOperations.RemoveAt(0);
                AGPlatformManager.Instance.Persistency.SaveSync(oldestOperation.path, new SaveMetaData() { Title = oldestOperation.path, OptDescription = "", OptSubTitle = "" }, oldestOperation.dataToSave);
            }
        }
    }

    /// <summary>
    /// Saves the queued files, waiting while storage is busy
    /// NOTE: in evenet of overlapping WAIT saves there is no queuing - this will create a file locked scenario
    /// </summary>
    public void SaveGameAsync(System.Action onComplete = null)
    {
        if (queuedOperations.Count > 0)
        {
            StartCoroutine(SaveGameAsyncWait(onComplete));
        }
    }

    private IEnumerator SaveGameAsyncWait(System.Action onComplete = null)
    {
        // Only the entries present at start are counted; entries appended while waiting stay
        // queued for a later call, and the break below covers another flush emptying the list
        // meanwhile.
        int currentSaveCount = queuedOperations.Count;
        for (int i = 0; i < currentSaveCount; i++)
        {
            //Wait Until then we move on
            yield return new WaitUntil(() => !AGPlatformManager.Instance.Persistency.IsBusy());

            if (queuedOperations.Count == 0)
            {
                break;
            }

            QueuedOperation currentOperation = queuedOperations[0];
            queuedOperations.RemoveAt(0);

            // The save title is the path itself, matching the blocking writer.
            AGPlatformManager.Instance.Persistency.Save<string>(null, currentOperation.path, new SaveMetaData() { Title = currentOperation.path, OptDescription = "", OptSubTitle = "" }, currentOperation.dataToSave, null);
        }

        // The callback runs only after storage reports idle again, so it fires once the last
        // asynchronous save has finished.
        if (onComplete != null)
        {
            yield return new WaitUntil(() => !AGPlatformManager.Instance.Persistency.IsBusy());
            onComplete();
        }
    }
}

/// <summary>
/// One pending write: path is the queue key and save title, and dataToSave holds the bytes, null by
/// default.
/// </summary>
public class QueuedOperation
{
    public string path;
    public byte[] dataToSave;

    public QueuedOperation(string path, byte[] dataToSave = null, System.Action onComplete = null)
    {
        this.path = path;
        this.dataToSave = dataToSave;
    }
}
