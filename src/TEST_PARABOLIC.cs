/*
 * Pressing Space flies the projectile along a ballistic arc that starts at this object's position
 * and heads along its facing. The flight lasts ten seconds of game time, one step per frame, and
 * then the projectile is hidden.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityScript.Lang;
using UnityEngine;

[Serializable]
public class TEST_PARABOLIC : MonoBehaviour
{
    public GameObject projectile;

    public virtual void Update()
    {
        if (Input.GetKeyDown(KeyCode.Space))
        {
            // Stopping first means a new press restarts the flight instead of running two
            // coroutines that move the same projectile.
            StopCoroutine("Launch");
            StartCoroutine("Launch");
        }
    }

    public virtual IEnumerator Launch()
    {
        float velocity = 5;
        float lifetime = 10;
        float angle = 45;
        var startPos = transform.position;
        // With speed 5 at 45 degrees, the vertical and forward components are each about 3.54.
        var yVelocity = velocity * Mathf.Sin(angle * Mathf.Deg2Rad);
        var zVelocity = velocity * Mathf.Cos(angle * Mathf.Deg2Rad);
        projectile.transform.position = startPos;
        float time = 0;
        projectile.SetActive(true);
        while (time < lifetime)
        {
            var xPos = startPos.x;
            // Height is y0 + vy*t + ½*g*t²; gravity's y is negative, so the projectile rises and
            // then falls.
            var yPos = 0.5f * Physics.gravity.y * Mathf.Pow(time, 2f) + yVelocity * time + startPos.y;
            var zPos = zVelocity * time + startPos.z;
            // Rotates the local forward arc into world space by this object's rotation, about
            // startPos: only the offset from it is rotated.
            var xzPos = transform.TransformDirection(new Vector3(xPos - startPos.x, 0f, zPos - startPos.z)) + startPos;
            var totalPosition = new Vector3(xzPos.x, yPos, xzPos.z);
            // LookAt runs before the move, so the projectile faces from its old spot toward the
            // new one, along its path.
            projectile.transform.LookAt(totalPosition);
            projectile.transform.position = totalPosition;
            // Time grows by the frame's duration, so the arc follows real time whatever the frame
            // rate.
            time += Time.deltaTime;
            yield return null;
        }
        projectile.SetActive(false);
    }
}
