// Long-polls the results of the next measurement and hands each set to the page.
function poll() {
  fetch("/?get=resultItems&format=json&intervall=4000")
    .then(function (response) { return response.json(); })
    .then(function (results) {
      if (results.resultList.length > 0) postMessage(results);
      poll();
    })
    .catch(function () { setTimeout(poll, 1000); });
}
poll();
