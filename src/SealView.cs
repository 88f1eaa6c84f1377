/*
 * Draggable seal sprite in the notebook whose position is stored in its SealDW. Init places it,
 * either at a first-time spot or at its saved position. Pointer down starts following the mouse in
 * Update. Pointer up, or leaving SealsWindow.SafeRect, ends the drag and writes the local position
 * back. While dragged, z is 0; at rest, z is set to the seal id.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class SealView : MonoBehaviour, IPointerUpHandler, IPointerDownHandler
{
    [SerializeField]
    private SpriteRenderer sealRenderer;

    [SerializeField]
    private List<Sprite> sealSprites;
    public SealDW SealDW { get; private set; }
    private bool isDragging;

    public void Init(SealDW sealDW)
    {
        this.SealDW = sealDW;

        // Seal ids are 1-based: id 1 uses sealSprites[0].
        sealRenderer.sprite = sealSprites[sealDW.Id - 1];

        // First display places seal 1 at a fixed spot and the others at random x -5..5, y
        // -3.6..-3. The position is stored so later Inits reuse it.
        if (sealDW.IsJustReceived)
        {
            if (sealDW.Id == 1)
            {
                transform.localPosition = new UnityEngine.Vector3(-0.5f, 1.5f, (float)SealDW.Id);
            }
            else
            {
                transform.localPosition = new UnityEngine.Vector3(UnityEngine.Random.Range(-5f, 5f), UnityEngine.Random.Range(-3.6f, -3f), (float)SealDW.Id);
            }
            SealDW.Position = transform.localPosition;
        }
        else
        {
            transform.localPosition = sealDW.Position;
        }
    }

    private void Update()
    {
        if (!isDragging)
        {
            return;
        }

        UpdatePosition();
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (isDragging)
        {
            return;
        }

        isDragging = true;

        // The seal grows to 1.1 while held and settles at 0.95 after release.
        transform.localScale = new UnityEngine.Vector3(1.1f, 1.1f, 1f);
        transform.localPosition = new UnityEngine.Vector3(transform.localPosition.x, transform.localPosition.y, 0f);
        UpdatePosition();
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (!isDragging)
        {
            return;
        }

        EndDragging();
    }

    private void EndDragging()
    {
        isDragging = false;
        transform.localScale = new UnityEngine.Vector3(0.95f, 0.95f, 1f);
        transform.localPosition = new UnityEngine.Vector3(transform.localPosition.x, transform.localPosition.y, (float)SealDW.Id);
        SavePosition();
    }

    /// <summary>
    /// Follows the mouse in world space while keeping z. If the new position falls outside
    /// SafeRect, the drag ends there and that position is the one saved. This needs Camera.main and
    /// SealsWindow.Instance to be set.
    /// </summary>
    private void UpdatePosition()
    {
        var worldPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        transform.position = new UnityEngine.Vector3(worldPos.x, worldPos.y, transform.position.z);

        if (!SealsWindow.Instance.SafeRect.Contains(transform.position))
        {
            EndDragging();
        }
    }

    public void SavePosition()
    {
        SealDW.Position = transform.localPosition;
    }
}
